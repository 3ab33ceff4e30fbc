// Top-up, cash-out and reward jobs of the lobby (popup_topup, Purchaser, popup_cashout, popup_giftcode,
// popup_dailylogin, AchievementDialog), run as a returning player in Vietnam: the PlayerPrefs that the first
// start left (timeLogin 1, saved login) make the second start go straight to the lobby with timeLogin 2.
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test here starts its own TestGame and disposes it at the end; the "game" collection keeps
/// them from running in parallel with the other game tests.
/// </summary>
[Collection("game")]
public class TopupTests
{
    /// <summary>
    /// Popup instances appear under Canvas with Unity's "(Clone)" suffix, so the paths name them
    /// that way.
    /// </summary>
    const string Topup = "Canvas/popup_topup(Clone)";
    const string Cashout = "Canvas/popup_cashout(Clone)";
    const string Gift = "Canvas/popup_giftcode(Clone)";
    /// <summary>
    /// Points inside the daily-login popup at its daily tab, where the month's days and chests are
    /// laid out.
    /// </summary>
    const string Daily = "Canvas/popup_dailylogin(Clone)/tabDaily";
    const string Achi = "Canvas/popupAchievement(Clone)";

    // The game started a second time with lan123's saved login; `before` changes the server's state first.
    static TestGame Returning(Action<Server> before = null, Dictionary<string, string> settings = null)
    {
        // The PlayerPrefs JSON is grouped by value type into "int" and "string" maps, as
        // NewDataDir expects.
        var dir = TestGame.NewDataDir(
            "{\"int\":{\"timeLogin\":1,\"saveLogin\":1,\"loginType\":1},\"string\":{\"username\":\"lan123\",\"password\":\"lan123\"}}");
        // The server is up before the player starts, so `before` can change its users or countries
        // before any request reaches it.
        var g = new TestGame(settings, dir);
        // Runs under the server's lock, as every read or write of server state in these tests
        // does.
        if (before != null) lock (g.Server.Gate) before(g.Server);
        g.Start();
        // Returning only after lobby cells exist lets each test tap the bottom bar's buttons
        // straight away.
        g.WaitFor("lobbyCell(Clone)"); // the lobby list comes after the promotion config
        return g;
    }

    // Taps the answer of the open message popup whose label is `label`.
    static void Answer(TestGame g, string label)
    {
        // Searches the UIHelper roots for a button whose child Text equals the label, ignoring
        // case; LastOrDefault takes the last match in hierarchy order.
        var button = Host.Player.Roots().Where(r => r.name == "UIHelper")
            .SelectMany(r => r.GetComponentsInChildren<Button>())
            .LastOrDefault(b => b.GetComponentInChildren<Text>()?.text.Equals(label, StringComparison.OrdinalIgnoreCase) == true);
        // On failure the message carries the whole screen, so the missing answer can be seen.
        Assert.True(button != null, "no answer '" + label + "' on screen:\n" + g.Show());
        // Clicks the GameObject directly, since the popup's path is not built by the test.
        Host.Player.Click(button.gameObject);
    }

    [Fact]
    public void CardTopupShowsTheRatesAndCreditsTheCard()
    {
        // Only this test passes CARD_SECONDS, as 0.5.
        using var g = Returning(settings: new Dictionary<string, string> { ["CARD_SECONDS"] = "0.5" });
        g.Click("Canvas/botGroup/btnTopup");
        g.WaitFor("100.000 VNĐ");
        Assert.Contains("100.000 Win", g.Show());
        // Index [1] is the second card cell; the first clone has no index suffix.
        g.Click(Topup + "/tabCard/contentCard/cellCard(Clone)[1]");
        g.WaitFor("Thẻ Mobiphone");
        g.Type(Topup + "/tabCard/tfSerial", "20001234567");
        g.Click(Topup + "/tabCard/btnTopup"); // no pin yet
        g.WaitFor("Bạn cần nhập mã thẻ và số seri");
        g.Type(Topup + "/tabCard/tfCode", "223456789012");
        g.Click(Topup + "/tabCard/btnTopup");
        g.WaitFor("Đang tiến hành giao dịch");
        g.WaitFor("nạp thành công 20.000 Win");
        // 250.000 gold to start plus the 20.000 the card credits gives 270.000.
        Assert.Equal(270000, g.User(100002).Gold);
        // The server records a used card as its telco and serial joined by a colon.
        lock (g.Server.Gate) Assert.Contains("MOBI:20001234567", g.Server.UsedCards);
    }

    [Fact]
    public void SmsTopupListsTheOffersAndOpensTheSmsLink()
    {
        using var g = Returning();
        g.Click("Canvas/botGroup/btnTopup");
        g.Click(Topup + "/tabGroup/tabs_1");
        g.WaitFor("Nạp 50.000 Đồng được 40.000 Win");
        g.Click(Topup + "/tabSMS/contentSMS/cellCard(Clone)[1]");
        // MOBI's offers: 10.000 and 20.000, no 50.000.
        Assert.True(Host.Player.WaitFor(() => !g.Show().Contains("NAP50"), 10), g.Show());
        Assert.Contains("GC NAP20 100002 >> 8677", g.Show());
        // The click's output carries the host's OpenURL line, so the test reads the SMS link from
        // it instead of the screen.
        var output = g.Run("click " + Topup + "/tabSMS/contentMessage/cellSMS(Clone)[1]");
        Assert.Contains("OpenURL sms:8677?body=GC NAP20 100002", output);
    }

    [Fact]
    public void DealersTabFillsTheTransferTabWithTheAgent()
    {
        using var g = Returning();
        g.Click("Canvas/botGroup/btnTopup");
        g.Click(Topup + "/tabGroup/tabs_2");
        g.WaitFor("Đại lý Hoa");
        Assert.Contains("0987654321", g.Show());
        // The dealer's transfer button switches to the transfer tab (tabs_3) with the dealer's ID
        // already typed.
        g.Click(Topup + "/tabAgency/dealerGroup/contentDealer/cellDealer(Clone)[1]/transfer");
        var screen = g.WaitFor("Tên tài khoản: Đại lý Hoa");
        Assert.Contains("tfID [input \"100005\"]", screen);
        Assert.Contains("tabs_3 [toggle on]", screen);
    }

    [Fact]
    public void TransferGoldMovesMoneyBetweenAccounts()
    {
        using var g = Returning();
        g.Click("Canvas/botGroup/btnTopup");
        g.Click(Topup + "/tabGroup/tabs_3");
        g.WaitFor("tối thiếu 10.000 Win với phí giao dịch 2%");
        g.Type(Topup + "/tabTransfer/tfID", "100005");
        // Typing an ID makes the popup look up the account name before any amount is entered.
        g.WaitFor("Tên tài khoản: Đại lý Hoa");
        g.Type(Topup + "/tabTransfer/tfValue", "20000");
        // 20.000 less the 2% fee: 20.000 − 400 = 19.600 received.
        g.WaitFor("Nhận 19.600 Win");
        // Cancelled once, then confirmed: the popup comes back from the pool and runs only the new answer.
        g.Click(Topup + "/tabTransfer/btnTransfer");
        Answer(g, "Hủy bỏ");
        // Gives the cancelled popup time to close before the transfer is tapped again.
        g.Run("wait 1");
        g.Click(Topup + "/tabTransfer/btnTransfer");
        g.WaitFor("Bạn có muốn chuyển 19.600 Win cho tài khoản có ID là 100005");
        Answer(g, "Chuyển Win");
        // The sender pays the full 20.000: 250.000 − 20.000 = 230.000, while the receiver gets
        // 30.000.000 + 19.600 = 30.019.600.
        var screen = g.WaitFor("Chuyển Win thành công. Bạn hiện có 230.000 Win");
        Assert.Contains("gold \"230.000\"", screen);
        g.Run("wait 1");
        Assert.Equal(230000, g.User(100002).Gold);
        Assert.Equal(30019600, g.User(100005).Gold);
    }

    [Fact]
    public void TransferToNobodyOrBeyondTheBalanceIsRefused()
    {
        using var g = Returning();
        g.Click("Canvas/botGroup/btnTopup");
        g.Click(Topup + "/tabGroup/tabs_3");
        g.WaitFor("tối thiếu 10.000 Win");
        // 999999 is not an account, so the look-up fails with its toast.
        g.Type(Topup + "/tabTransfer/tfID", "999999");
        g.WaitFor("Tài khoản không tồn tại");
        g.Type(Topup + "/tabTransfer/tfID", "100005");
        g.WaitFor("Tên tài khoản: Đại lý Hoa");
        g.Type(Topup + "/tabTransfer/tfValue", "200000");
        // 200.000 less 2% is 196.000; the popup still checks against the 250.000 it showed.
        g.WaitFor("Nhận 196.000 Win");
        // Meanwhile the account lost gold elsewhere: the screen still shows the old balance.
        lock (g.Server.Gate) g.Server.Users[100002].Gold = 50000;
        g.Click(Topup + "/tabTransfer/btnTransfer");
        Answer(g, "Chuyển Win");
        // The server refuses against its own balance of 50.000, and neither account changes.
        g.WaitFor(textContent.TRANSFER_OVER_MAX_VALUE);
        Assert.Equal(50000, g.User(100002).Gold);
        Assert.Equal(30000000, g.User(100005).Gold);
        // A later look-up that fails leaves no receiver: the former one is not offered.
        g.Type(Topup + "/tabTransfer/tfID", "999999");
        g.WaitFor("Tài khoản không tồn tại");
        g.Click(Topup + "/tabTransfer/btnTransfer");
        g.Run("wait 1");
        // After the failed look-up, tapping transfer must not raise a confirmation naming the
        // earlier receiver.
        Assert.DoesNotContain("cho tài khoản có ID là 100005", g.Show());
    }

    [Fact]
    public void InAppPurchaseFailsUnpaidAndCreditsNothing()
    {
        // A fresh process: the store has not been set up yet.
        foreach (var f in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(Purchaser).GetField(f, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        // Collects the messages the game logs; the list is read and written under its own lock.
        var log = new List<string>();
        Application.LogCallback hook = (text, stack, type) => { lock (log) log.Add(text); };
        Application.logMessageReceived += hook;
        // The hook is removed in finally so later tests never feed this list, even when an assert
        // fails.
        try
        {
            using var g = Returning();
            g.Click("Canvas/botGroup/btnTopup");
            g.Click(Topup + "/tabGroup/tabs_4");
            // The store's own log line is the only sign the test has that initialization has
            // finished.
            Assert.True(Host.Player.WaitFor(() => { lock (log) return log.Contains("OnInitialized: PASS"); }, 10), "the store did not initialize");
            g.Click(Topup + "/tabTAP/Buy2000");
            g.Run("wait 1");
            // The purchase ends in OnPurchaseFailed with PaymentDeclined, and the server credits
            // nothing.
            lock (log) Assert.Contains(log, l => l.Contains("OnPurchaseFailed") && l.Contains("PaymentDeclined"));
            var u = g.User(100002);
            Assert.Equal(250000, u.Gold);
            // Koin is the seed's 1.500.000 plus today's login bonus, since this returning start is
            // the day's first login.
            Assert.Equal(1500000 + g.LoginBonus, u.Koin);
        }
        finally { Application.logMessageReceived -= hook; }
    }

    [Fact]
    public void CashOutRedeemsACardAndListsItInTheHistory()
    {
        using var g = Returning();
        g.Click("Canvas/botGroup/btnCashout");
        // `show` prints a newline inside a text as a literal backslash-n, so the cell label is
        // matched that way.
        g.WaitFor("Thẻ Viettel\\n10K");
        // 12.000 is the price shown for the 10K card.
        Assert.Contains("gold \"12.000\"", g.Show());
        g.Click(Cashout + "/tabCard/contentCard/cellButton(Clone)");
        g.WaitFor("Bạn có chắc muốn đổi Thẻ Viettel 10K với giá 12.000 Win?");
        Answer(g, "Đổi");
        var screen = g.WaitFor("Serial và Mã Thẻ Viettel 10K của bạn là");
        // The card reply holds an 11-digit serial and a 13-digit code, separated by a literal
        // backslash-n.
        Assert.Matches("Serial: \\d{11}\\\\nCode  : \\d{13}", screen);
        // 250.000 − 12.000 = 238.000, on screen and on the server.
        Assert.Contains("currentGold \"238.000\"", screen);
        var u = g.User(100002);
        Assert.Equal(238000, u.Gold);
        CashoutRecord rec;
        lock (g.Server.Gate) rec = Assert.Single(u.Cashouts);
        Assert.Equal(2, rec.Status);
        // Back in the lobby later (as after a game), the history tab lists the request.
        Answer(g, "Đồng ý");
        // Reloading the lobby scene stands for coming back from a game; "ID: 100002" marks it
        // loaded.
        g.Run("load List_game_Portable");
        g.WaitFor("ID: 100002");
        g.Click("Canvas/botGroup/btnCashout");
        g.Click(Cashout + "/tabGroup/tabs_2");
        // The history row is found by the code the server issued for this very request.
        screen = g.WaitFor(rec.Code);
        Assert.Contains("Đã nhận thưởng", screen);
        Assert.Contains("Thẻ Viettel 10K", screen);
    }

    [Fact]
    public void CashOutWithTooLittleGoldIsRefused()
    {
        // The balance is set before the player connects, so the lobby shows 20.000 from the start.
        using var g = Returning(s => s.Users[100002].Gold = 20000);
        g.Click("Canvas/botGroup/btnCashout");
        g.WaitFor("Thẻ Viettel\\n50K");
        // Index [2] is the third card cell, the 50K card priced at 60.000.
        g.Click(Cashout + "/tabCard/contentCard/cellButton(Clone)[2]");
        g.WaitFor("Bạn có chắc muốn đổi Thẻ Viettel 50K với giá 60.000 Win?");
        Answer(g, "Đổi");
        // 20.000 is below the 60.000 price: nothing is taken and no cash-out record is made.
        g.WaitFor("Bạn cần có 60.000 Win để đổi thưởng");
        var u = g.User(100002);
        Assert.Equal(20000, u.Gold);
        lock (g.Server.Gate) Assert.Empty(u.Cashouts);
    }

    [Fact]
    public void GiftCodeCreditsTheAccount()
    {
        using var g = Returning();
        g.Click("Canvas/botGroup/btnGiftCode");
        // Typed in lower case; the server keeps the code upper-cased, as the later check of
        // "WIN5000" shows.
        g.Type(Gift + "/giftCode", "win5000");
        g.Click(Gift + "/btnSend");
        g.WaitFor("Nhận thưởng thành công 5.000 Win từ Giftcode!");
        // 250.000 + 5.000 = 255.000.
        g.WaitFor("gold \"255.000\"");
        var u = g.User(100002);
        Assert.Equal(255000, u.Gold);
        lock (g.Server.Gate) Assert.Contains("WIN5000", u.GiftCodes);
    }

    [Fact]
    public void UsedOrUnknownGiftCodeGivesItsToast()
    {
        // The code is already in the user's list before the player starts, so the first try meets
        // "already used".
        using var g = Returning(s => s.Users[100002].GiftCodes.Add("WIN5000"));
        g.Click("Canvas/botGroup/btnGiftCode");
        g.Type(Gift + "/giftCode", "WIN5000");
        g.Click(Gift + "/btnSend");
        g.WaitFor("Giftcode đã được sử dụng");
        // Lets the toast and popup close before the gift-code popup is opened again.
        g.Run("wait 1");
        g.Click("Canvas/botGroup/btnGiftCode");
        g.Type(Gift + "/giftCode", "NOPE123");
        g.Click(Gift + "/btnSend");
        g.WaitFor("Xin lỗi hệ thống không nhận diện được giftcode");
        // Neither the used nor the unknown code changes the 250.000 gold.
        Assert.Equal(250000, g.User(100002).Gold);
    }

    [Fact]
    public void DailyLoginShowsTheMonthAndClaimsAnOpenChestOnce()
    {
        // The seed has lan123 logged in on the 1st and 2nd of this month; today's login is this start's.
        int days = DateTime.Today.Day <= 2 ? 2 : 3;
        using var g = Returning();
        // Read after the start, so it already includes today's login bonus.
        long koin = g.User(100002).Koin;
        g.Click("Canvas/botGroup/btnDailyLogin");
        // On the 1st or 2nd today is a seeded day, so the count is 2, shown as "02"; on any later
        // day it is 3, shown as "03".
        var screen = g.WaitFor("dayLogin \"0" + days + "\"");
        // The last day cell is labelled with the month's length, for example "Ngày 31" in a 31-day
        // month.
        Assert.Contains("day \"Ngày " + DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month) + "\"", screen);
        Assert.Equal(days, screen.Split('\n').Count(l => l.Contains("mark1 \"✓\"")));
        Assert.Contains("gold_2_1 [button off]", screen); // 5 days not reached
        g.Click(Daily + "/gold_1_1");
        screen = g.WaitFor("PHẦN THƯỞNG");
        Assert.Contains("Bạn đã nhận được 2.000", screen);
        Assert.Contains("userCoin \"" + Ultility.FormatNumber((int)(koin + 2000)) + "\"", screen);
        // A claimed chest's button is gone while the next one stays.
        Assert.DoesNotContain("gold_1_1", screen);
        Assert.Contains("gold_1_2", screen);
        Assert.Equal(koin + 2000, g.User(100002).Koin);
        // Claimed chests are kept per month under a "yyyy-MM" key.
        lock (g.Server.Gate) Assert.Contains("2", g.Server.Users[100002].ClaimedChests[DateTime.Today.ToString("yyyy-MM")]);
        // The claimed chest's object no longer exists, so a second click reports ERROR instead of
        // claiming again.
        Assert.Contains("ERROR", g.Run("click " + Daily + "/gold_1_1"));
        // Its achievements, no quests listed in between: a claim refreshes the rows without doubling them.
        var dl = "Canvas/popup_dailylogin(Clone)/";
        // Finds a row by its text in Rows' order and builds its button path; the first clone has
        // no index suffix, later ones have "[i]".
        string Row(string content, string name) { int i = Rows(g, dl + content).FindIndex(r => r.name == name); return dl + content + "/cellAchieve(Clone)" + (i == 0 ? "" : "[" + i + "]") + "/button"; }
        // The real DailyMission handler is saved so it can be put back once the achievements tab
        // has loaded.
        var missions = g.Server.Handlers[Req.DailyMission];
        g.Run("toggle " + dl + "tabGroup/tabs_2 on");
        // While swapped in, the handler answers with an empty data list, so any quest request that
        // arrives gets no rows.
        lock (g.Server.Gate) g.Server.Handlers[Req.DailyMission] = (c, r) => g.Server.Reply(c, Req.DailyMission, RC.OK, new { data = new object[0] });
        g.Run("toggle " + dl + "tabGroup/tabs_1 on");
        g.WaitFor("Thắng 5 ván Liêng");
        g.Run("wait 1");
        lock (g.Server.Gate) g.Server.Handlers[Req.DailyMission] = missions;
        g.Click(Row("tabAchievement/contentAchi", "Chơi 10 ván bất kỳ"));
        g.WaitFor("Nhận thưởng thành công. Phần thưởng là 5.000");
        g.Run("wait 1");
        // Eight rows after the claim means the refresh replaced the rows instead of adding to
        // them.
        Assert.Equal(8, Rows(g, dl + "tabAchievement/contentAchi").Count);
        // A row's go-to opens its game's lobby; one for any game (achievement or quest) a lobby picked at random.
        g.Click(Row("tabAchievement/contentAchi", "Thắng 5 ván Liêng"));
        g.WaitFor("listRoomGroup");
        // Lobby 15 is Liêng's, as the LIENG lobby name checked in the next test confirms.
        Assert.Equal(15, g.User(100002).LobbyId);
        g.Click(Row("tabAchievement/contentAchi", "Chơi 10 ván bất kỳ"));
        // For a row for any game, the lobby is random, so the server's lobby is compared with the
        // one the client chose.
        Assert.True(Host.Player.WaitFor(() => g.User(100002).LobbyId == Global._G.lobbyId, 10), "no lobby opened:\n" + g.Show());
        // Switching tabs 2, 1, 2 reopens the quest tab after the achievements tab has been shown.
        foreach (var tab in new[] { 2, 1, 2 }) g.Run("toggle " + dl + "tabGroup/tabs_" + tab + " on");
        g.WaitFor("Chơi 3 ván bất kỳ trong ngày");
        g.Click(Row("tabQuest/contentQuest", "Chơi 3 ván bất kỳ trong ngày"));
        Assert.True(Host.Player.WaitFor(() => g.User(100002).LobbyId == Global._G.lobbyId, 10), "no lobby opened:\n" + g.Show());
    }

    [Fact]
    public void AchievementsAndQuestsClaimAndGoToTheGame()
    {
        using var g = Returning();
        g.Click("Canvas/botGroup/btnDailyQuest");
        var screen = g.WaitFor("Chơi 3 ván bất kỳ trong ngày");
        Assert.Contains("titleOption \"Nhiệm vụ\"", screen);
        // No achievements listed in between: the quests shown again are not doubled.
        int quests = Rows(g, Achi + "/tabTask/contentQuest").Count;
        var achievements = g.Server.Handlers[Req.UserAchievement];
        // While swapped in, the achievement handler answers with an empty data list; the real one
        // is restored after a two-second wait.
        lock (g.Server.Gate) g.Server.Handlers[Req.UserAchievement] = (c, r) => g.Server.Reply(c, Req.UserAchievement, RC.OK, new { data = new object[0] });
        g.Click(Achi + "/btnClose");
        g.Click("Canvas/botGroup/btnAchievement");
        g.Run("wait 2");
        lock (g.Server.Gate) g.Server.Handlers[Req.UserAchievement] = achievements;
        g.Click(Achi + "/btnClose");
        g.Click("Canvas/botGroup/btnDailyQuest");
        g.Run("wait 2");
        Assert.Equal(quests, Rows(g, Achi + "/tabTask/contentQuest").Count);
        // The daily-login popup woken in between shares the popup's callbacks: reopened, it takes them back.
        g.Click(Achi + "/btnClose");
        g.Click("Canvas/botGroup/btnDailyLogin");
        g.WaitFor("dayLogin");
        g.Click("Canvas/popup_dailylogin(Clone)/btnClose");
        g.Click("Canvas/botGroup/btnAchievement");
        g.WaitFor("Thắng 5 ván Liêng");
        Assert.Contains("titleOption \"Thành tựu\"", g.Show());
        // Sorted by progress: the finished ones first.
        var rows = Rows(g);
        // Each progress text "done/needed" becomes a ratio, for example "3/10" gives 0.3; the list
        // must already be in descending order.
        var ratios = rows.Select(r => r.progress.Split('/')).Select(p => double.Parse(p[0]) / double.Parse(p[1])).ToList();
        Assert.Equal(ratios.OrderByDescending(x => x), ratios);
        // Four rows are claimable in the seed before the claim.
        Assert.Equal(4, rows.Count(r => r.button == "NHẬN"));
        long koin = g.User(100002).Koin;
        g.Click(Achi + "/tabAchi/contentAchi/cellAchieve(Clone)/button"); // "Chơi 10 ván bất kỳ": 5.000
        g.WaitFor("Nhận thưởng thành công. Phần thưởng là 5.000");
        Assert.Equal(koin + 5000, g.User(100002).Koin);
        // The server records the claim under achievement id 1.
        lock (g.Server.Gate) Assert.Contains(1, g.Server.Users[100002].ClaimedAchievements);
        // After the claim the list is asked for again and shows one claimable row fewer.
        Assert.True(Host.Player.WaitFor(() => Rows(g).Count(r => r.button == "NHẬN") == 3, 10), "the list was not refreshed:\n" + g.Show());
        // "ĐI ĐẾN" on Liêng opens Liêng's lobby (its table list).
        var lieng = Rows(g).FindIndex(r => r.name == "Thắng 5 ván Liêng");
        Assert.Equal("ĐI ĐẾN", Rows(g)[lieng].button);
        g.Click(Achi + "/tabAchi/contentAchi/cellAchieve(Clone)[" + lieng + "]/button");
        g.WaitFor("listRoomGroup");
        Assert.Equal(15, g.User(100002).LobbyId);
        Assert.Equal("LIENG", Global._G.lobbyName);
        // "ĐI ĐẾN" on a row for any game (the claimed one) goes to a lobby picked at random.
        var any = Rows(g).FindIndex(r => r.name == "Chơi 10 ván bất kỳ");
        Assert.Equal("ĐI ĐẾN", Rows(g)[any].button);
        // Clearing the host's errors first means the final check covers only this tap and the
        // lobby it opens.
        lock (Host.Player.Errors) Host.Player.Errors.Clear();
        g.Click(Achi + "/tabAchi/contentAchi/cellAchieve(Clone)" + (any == 0 ? "" : "[" + any + "]") + "/button");
        // Waits until the client's current lobby and the server's record of the user both point at
        // the lobby the client chose.
        Assert.True(Host.Player.WaitFor(() => list_game.instance.currentLobby?.name == Global._G.lobbyName
            && g.User(100002).LobbyId == list_game.instance.currentLobby.id, 10), "no lobby opened:\n" + g.Show());
        g.Run("wait 1");
        lock (Host.Player.Errors) Assert.Empty(Host.Player.Errors);
    }

    /// <summary>
    /// Reads each melderia_achievement under the content in child order as name, progress and
    /// button text; a missing content gives an empty list.
    /// </summary>
    static List<(string name, string progress, string button)> Rows(TestGame g, string path = Achi + "/tabAchi/contentAchi")
    {
        var content = Host.Player.Find(path, false);
        return content == null ? new() : content.GetComponentsInChildren<melderia_achievement>()
            .Select(m => (m.content.text, m.actualText.text, m.btnText.text)).ToList();
    }

    [Fact]
    public void FirstStartOrAbroadGetsTheNotice()
    {
        const string notice = "Vui lòng vào chơi game và quay lại sau để sử dụng chức năng!";
        // A fresh data folder has no saved PlayerPrefs, so this is the game's first start and the
        // player logs in by hand.
        using (var g = new TestGame().Start())
        {
            g.LogIn();
            g.WaitFor("ID: 100002");
            g.Click("Canvas/botGroup/btnCashout");
            var screen = g.WaitFor(notice);
            Assert.DoesNotContain("popup_cashout", screen);
        }
        using (var g = Returning(s => s.Countries["127.0.0.1"] = "US"))
        {
            // Abroad the lobby has no cash-out button, and the gold button on the HUD gives the
            // notice instead of the top-up popup.
            Assert.DoesNotContain("btnCashout", g.Show());
            g.Click("Canvas/hudGroup/btnGold");
            var screen = g.WaitFor(notice);
            Assert.DoesNotContain("popup_topup", screen);
        }
    }
}
