// Stand-in for the game's server (stubs/GameServer): money. Balance changes (notify 8), configs, top-up (card
// through a stand-in card gateway, SMS config, transfer, gold-to-chip exchange, IAP receipts refused: no store can
// confirm them here), cash-out, gift codes, promotions and the daily login calendar and chests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace GameServer;

public class CashoutRecord
{
    public string Code, Item; public int Gold, Status; public DateTime Requested; public DateTime? Processed;
}

public partial class Server
{
    /// <summary>Scratch cards the stand-in gateway has already taken ("provider:serial").</summary>
    public readonly HashSet<string> UsedCards = new();
    public readonly Dictionary<string, int> GiftCodeUses = new();
    public readonly Dictionary<int, int> CashoutStock = new();

    /// <summary>Changes a balance (chipType 0 koin, 1 gold). With a notifyType (UpdateMoneyTypeCode) the user gets
    /// notify 8 UpdatedMoneyData {change, chipType, total, type}, which the client shows as a popup; money won or lost
    /// at a table goes without it (rooms tell their players themselves).</summary>
    public long ChangeBalance(User u, int chipType, long delta, int? notifyType = null)
    {
        if (delta == 0 && notifyType == null) return u.Balance(chipType);
        if (chipType == 1) u.Gold += delta; else u.Koin += delta;
        long total = u.Balance(chipType);
        if (notifyType is int t) Notify(u, 8, new { change = delta, chipType, total, type = t });
        return total;
    }

    [Setup(0)]
    void SetupMoney()
    {
        Handlers[Req.GetConfig] = (c, r) =>
        {
            int type = r.Int("type");
            var cfgs = Data.Section("configs");
            if (cfgs.ValueKind != JsonValueKind.Object || !cfgs.TryGetProperty(type.ToString(), out var cfg)) { Reply(c, Req.GetConfig, RC.NOT_FOUND, null); return; }
            Reply(c, Req.GetConfig, RC.OK, new { type, data = cfg });
        };
        Handlers[Req.KoinExchange] = (c, r) => Reply(c, Req.KoinExchange, RC.OK, new { value = Data.koin_exchange.Select(e => new { e.type, e.money, e.gold }).ToList() });
        Handlers[Req.SmsConfig] = (c, r) =>
        {
            // the SMS text carries the player's id, so the SMS gateway knows whom to credit
            var text = Data.Section("sms").GetRawText().Replace("{id}", c.User.Id.ToString());
            Reply(c, Req.SmsConfig, RC.OK, JsonDocument.Parse(text).RootElement.Clone());
        };
        Handlers[Req.CardTopup] = OnCardTopup;
        Handlers[Req.IapTopup] = (c, r) =>
        {
            Trace($"IAP receipt from {c.User.Id} refused: no store can confirm it ({r.Str("productId")})");
            Reply(c, Req.IapTopup, RC.BAD_REQUEST, null);
        };
        Handlers[Req.ConvertGoldToCoin] = (c, r) =>
        {
            var u = c.User;
            long amount = r.Long("amount");
            var cfg = Data.Section("configs").Obj("0");
            double rate = cfg.Double("rate", 100);
            if (amount <= 0 || amount < cfg.Long("min") || amount > u.Gold) { Reply(c, Req.ConvertGoldToCoin, RC.BAD_REQUEST, null); return; }
            ChangeBalance(u, 1, -amount);
            ChangeBalance(u, 0, (long)Math.Floor(amount * rate));
            Reply(c, Req.ConvertGoldToCoin, RC.OK, UserData(u, true));
        };
        Handlers[Req.TransferGold] = OnTransfer;
        Handlers[Req.ListReward] = (c, r) => Reply(c, Req.ListReward, RC.OK, new
        {
            data = Data.cashout.products.Select(p => new { p.id, p.type, p.name, p.gold, image = p.image ?? "" }).ToList()
        });
        Handlers[Req.CashOut] = OnCashOut;
        Handlers[Req.CashoutHistory] = (c, r) => Reply(c, Req.CashoutHistory, RC.OK, new
        {
            data = c.User.Cashouts.OrderByDescending(h => h.Requested).Select(h => new
            {
                code = h.Code, item = h.Item, gold = h.Gold, status = h.Status,
                requestDate = h.Requested.ToString("dd/MM/yyyy HH:mm"), processDate = h.Processed?.ToString("dd/MM/yyyy HH:mm") ?? "",
            }).ToList()
        });
        Handlers[Req.GiftCode] = OnGiftCode;
        Handlers[Req.PromotionConfig] = (c, r) => Reply(c, Req.PromotionConfig, RC.OK, new
        {
            data = new { consecutive_days_login = Data.Section("promotion").Obj("consecutive_days_login"), days_login = Data.Section("promotion").Obj("days_login") }
        });
        Handlers[Req.CurrentDailyLogin] = (c, r) =>
        {
            var u = c.User;
            var today = DateTime.Today;
            var stats = new Dictionary<string, object>();
            for (int d = 1; d <= DateTime.DaysInMonth(today.Year, today.Month); d++)
            {
                var day = new DateTime(today.Year, today.Month, d);
                stats[day.ToString("yyyy-MM-dd")] = u.LoginDays.Contains(day) ? 1 : 0;
            }
            var claimed = ClaimedChestsOf(u);
            Reply(c, Req.CurrentDailyLogin, RC.OK, new
            {
                login_stats = stats,
                claimed = Chests.ToDictionary(k => k, k => claimed.Contains(k) ? 1 : 0),
            });
        };
        Handlers[Req.ClaimReward] = (c, r) =>
        {
            int type = r.Int("type");
            string value = r.Str("value") ?? "";
            if (type == 1) ClaimMessages(c, Req.ClaimReward, value);
            else if (type == 0) ClaimChest(c, value);
            else Reply(c, Req.ClaimReward, RC.BAD_REQUEST, null);
        };
    }

    // ---------------------------------------------------------------- top-up
    void OnCardTopup(Client c, JsonElement r)
    {
        var u = c.User;
        string pin = (r.Str("pin") ?? "").Trim(), serial = (r.Str("serial") ?? "").Trim(), provider = r.Str("provider") ?? "";
        if (!Data.card_providers.Contains(provider) || pin.Length < 6 || serial.Length < 6 || !pin.All(char.IsLetterOrDigit) || !serial.All(char.IsLetterOrDigit))
        { Reply(c, Req.CardTopup, RC.BAD_REQUEST, null); return; }
        Reply(c, Req.CardTopup, RC.OK, null);
        Trace($"card {provider} {serial} from {u.Id} sent to the gateway");
        // the gateway answers later: a known unused card credits its value in gold (koin_exchange rate)
        After(Setting("CARD_SECONDS", 2), () =>
        {
            long money = 0;
            foreach (var card in Data.Section("card_processing").Obj("cards").EnumerateArray())
                if (card.Str("provider") == provider && card.Str("serial") == serial && card.Str("pin") == pin) money = card.Long("money");
            string key = provider + ":" + serial;
            if (money <= 0 || UsedCards.Contains(key))
            {
                Trace($"card {provider} {serial} refused");
                Notify(u, 25, new { message = "Nạp thẻ không thành công: thẻ không hợp lệ hoặc đã được sử dụng." });
                return;
            }
            UsedCards.Add(key);
            var rate = Data.koin_exchange.Where(e => e.type == "card" && e.money == money).Select(e => e.gold).FirstOrDefault();
            long gold = rate > 0 ? rate : money;
            ChangeBalance(u, 1, gold, 2);
            Trace($"card {provider} {serial} credited {gold} gold to {u.Id}");
        });
    }

    void OnTransfer(Client c, JsonElement r)
    {
        var u = c.User;
        long amount = r.Long("amount");
        var cfg = Data.Section("configs").Obj("2");
        long min = cfg.Long("min");
        double rate = cfg.Double("rate", 1);
        if (!Users.TryGetValue(r.Int("userId"), out var to) || to == u) { Reply(c, Req.TransferGold, RC.NOT_FOUND, null); return; }
        if (u.Room != null && u.Room.IsPlaying(u)) { Reply(c, Req.TransferGold, RC.TRANSFER_IN_PLAY, null); return; }
        if (amount <= 0 || amount < min) { Reply(c, Req.TransferGold, RC.TRANSFER_TOO_SMALL, null); return; }
        if (amount > u.Gold) { Reply(c, Req.TransferGold, RC.TRANSFER_TOO_BIG, null); return; }
        long received = (long)Math.Floor(amount * rate);
        ChangeBalance(u, 1, -amount);
        Reply(c, Req.TransferGold, RC.OK, UserData(u, true));
        ChangeBalance(to, 1, received, 8);
        string note = (r.Str("message") ?? "").Trim();
        AddMessage(to, new Msg
        {
            Type = Msg.USER, SenderId = u.Id, SenderName = u.DisplayName, SenderAvatar = u.Avatar, Title = "Nhận Win",
            Content = $"{u.DisplayName} (ID {u.Id}) đã chuyển cho bạn {received} Win." + (note.Length > 0 ? " Lời nhắn: " + note : ""),
        });
        Trace($"transfer {amount} gold {u.Id} -> {to.Id} ({received} received)");
    }

    // ---------------------------------------------------------------- cash-out
    void OnCashOut(Client c, JsonElement r)
    {
        var u = c.User;
        var co = Data.cashout;
        var p = co.products.FirstOrDefault(x => x.id == r.Int("id"));
        int qty = Math.Max(1, r.Int("quantity", 1));
        if (p == null) { Reply(c, Req.CashOut, RC.NOT_FOUND, null); return; }
        long price = (long)p.gold * qty;
        long userMin = Data.Section("configs").Obj("1").Long("userMin");
        long today = u.Cashouts.Where(h => h.Requested.Date == DateTime.Today && h.Status != 3 && h.Status != 4).Sum(h => (long)h.Gold);
        if (!CashoutStock.ContainsKey(p.id)) CashoutStock[p.id] = p.stock;
        int rc = co.maintenance ? RC.CASHOUT_MAINTENANCE
            : price < co.min ? RC.CASHOUT_TOO_SMALL
            : price > co.max ? RC.CASHOUT_TOO_BIG
            : u.Gold < price ? RC.CASHOUT_NOT_ENOUGH
            : u.Gold < price + userMin ? RC.CASHOUT_KEEP_MIN
            : today + price > co.daily_limit ? RC.CASHOUT_DAILY_LIMIT
            : CashoutStock[p.id] < qty ? (p.type == 0 ? RC.CASHOUT_OUT_OF_STOCK : 38) : RC.OK;
        if (rc != RC.OK) { Reply(c, Req.CashOut, rc, null); return; }
        CashoutStock[p.id] -= qty;
        ChangeBalance(u, 1, -price);
        var rec = new CashoutRecord { Code = "CO" + Rng.Next(10000000, 99999999), Item = p.name, Gold = (int)price, Requested = DateTime.Now };
        u.Cashouts.Add(rec);
        var cards = new List<object>();
        if (p.type == 0)
        {
            // a card from the store: drawn serial and code, delivered at once
            for (int i = 0; i < qty; i++)
                cards.Add(new { serial = Digits(11), code = Digits(13), expire = DateTime.Today.AddDays(co.card_days_valid).ToString("dd/MM/yyyy") });
            rec.Status = 2;
            rec.Processed = DateTime.Now;
        }
        else rec.Status = 0; // goods wait for the staff, who call the player
        Trace($"cashout {p.name} x{qty} by {u.Id}: status {rec.Status}");
        Reply(c, Req.CashOut, RC.OK, new { gold = u.Gold, status = rec.Status, card = cards });
    }

    string Digits(int n) => new string(Enumerable.Range(0, n).Select(i => (char)('0' + (i == 0 ? Rng.Next(1, 10) : Rng.Next(10)))).ToArray());

    // ---------------------------------------------------------------- gift codes
    void OnGiftCode(Client c, JsonElement r)
    {
        var u = c.User;
        string code = (r.Str("code") ?? "").Trim().ToUpperInvariant();
        var g = Data.giftcodes.FirstOrDefault(x => string.Equals(x.code, code, StringComparison.OrdinalIgnoreCase));
        if (g == null) { Reply(c, Req.GiftCode, RC.GIFTCODE_UNKNOWN, null); return; }
        bool expired = g.expires != null && DateTime.TryParse(g.expires, CultureInfo.InvariantCulture, DateTimeStyles.None, out var exp) && DateTime.Today > exp;
        GiftCodeUses.TryGetValue(g.code, out var uses);
        if (u.GiftCodes.Contains(g.code) || expired || uses >= g.limit) { Reply(c, Req.GiftCode, RC.GIFTCODE_USED, null); return; }
        u.GiftCodes.Add(g.code);
        GiftCodeUses[g.code] = uses + 1;
        Reply(c, Req.GiftCode, RC.OK, null);
        if (g.gold != 0) ChangeBalance(u, 1, g.gold, 12);
        if (g.koin != 0) ChangeBalance(u, 0, g.koin, 12);
    }

    // ---------------------------------------------------------------- daily login
    static readonly string[] Chests = { "2", "5", "10", "20", "all" };
    static readonly Dictionary<string, string> ChestKeys = new() { ["2"] = "login2Day", ["5"] = "login5Day", ["10"] = "login10Day", ["20"] = "login20Day", ["all"] = "loginAllDay" };

    HashSet<string> ClaimedChestsOf(User u)
    {
        string month = DateTime.Today.ToString("yyyy-MM");
        if (!u.ClaimedChests.TryGetValue(month, out var set)) u.ClaimedChests[month] = set = new HashSet<string>();
        return set;
    }

    int LoginDaysThisMonth(User u) => u.LoginDays.Count(d => d.Year == DateTime.Today.Year && d.Month == DateTime.Today.Month);

    bool ChestReached(User u, string chest) =>
        chest == "all" ? LoginDaysThisMonth(u) >= DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month) : LoginDaysThisMonth(u) >= int.Parse(chest);

    List<string> ClaimableChests(User u)
    {
        var claimed = ClaimedChestsOf(u);
        return Chests.Where(k => !claimed.Contains(k) && ChestReached(u, k)).ToList();
    }

    void ClaimChest(Client c, string chest)
    {
        var u = c.User;
        chest = chest.ToLowerInvariant();
        if (!ChestKeys.TryGetValue(chest, out var key) || !ChestReached(u, chest)) { Reply(c, Req.ClaimReward, RC.CLAIM_FAIL, null); return; }
        var claimed = ClaimedChestsOf(u);
        if (claimed.Contains(chest)) { Reply(c, Req.ClaimReward, RC.ALREADY_CLAIMED, null); return; }
        claimed.Add(chest);
        Data.promotion.consecutive_days_login.TryGetValue(key, out var v);
        v ??= new LoginValueDef();
        ChangeBalance(u, 1, v.gold);
        ChangeBalance(u, 0, v.koin);
        Reply(c, Req.ClaimReward, RC.OK, new { v.gold, v.koin });
    }

    /// <summary>At login: the day joins the month's calendar; the first login of a day pays that day's amount
    /// (to accounts that get the promotions).</summary>
    void DailyLoginBonus(User u)
    {
        if (!u.LoginDays.Add(DateTime.Today) || !u.PromoEligible) return;
        var days = Data.promotion.days_login.days;
        int i = DateTime.Today.Day - 1;
        if (i >= days.Count) return;
        ChangeBalance(u, Data.promotion.daily_login_currency == "gold" ? 1 : 0, days[i].amount);
        Trace($"daily login bonus {days[i].amount} to {u.Id}");
    }
}
