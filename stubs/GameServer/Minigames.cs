// Stand-in for the game's server (stubs/GameServer): the three minigames, requested under their MINIGAME_ID
// (96 tai xiu, 97 lucky spin, 98 mini poker) with the MINIGAME code in "type": 23 subscribe {bet, chipType},
// 24 (or 6) unsubscribe, 202 play, 221 jackpot history, 222 my history (the client sends no tai xiu bets).
// Replies go back under the same request type (Mini_RootData; tai xiu: TaiXiuData fields too); too little money → rc 24 BadData {type}. Jackpot changes go to the game's subscribers as notify 62
// {jackpot}; tai xiu rounds go to its subscribers as notify 59 (TaiXiuData, type 2 new round,
// 3 dice thrown).
//   Lucky spin: two wheels, the large one (12 faces) pays chips (koin) or, on face 1, the gold jackpot; the small
//   one (8 faces) pays gold. A spin costs LUCKYSPIN_PRICE (200) in the chip type of the subscription.
//   Mini poker: five cards from a fresh deck, ranked; pays the subscription's bet times the hand's multiplier, the
//   jackpot of that bet on a royal flush (hand rank >= MINIPOKER_JACKPOT_HAND, 9).
//   Tai xiu: a round is TAIXIU_BET_SECONDS (50) of betting, then three dice shown for TAIXIU_RESULT_SECONDS (15).
// Other settings: LUCKYSPIN_JACKPOT (100000, the jackpot it starts from and returns to), LUCKYSPIN_JACKPOT_RATE
// (0.05 of each price), LUCKYSPIN_JACKPOT_WEIGHT (0.01, wheel weight of the jackpot face, the others add up to
// 129), MINIPOKER_JACKPOT_TIMES (5000 bets), MINIPOKER_JACKPOT_RATE (0.02).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer;

/// <summary>A player's subscription to a minigame (for the life of the session).</summary>
public class MiniSub { public User User; public Session Session; public int Bet; public int ChipType; }

/// <summary>A played minigame round, as the histories show it (SlotHistory).</summary>
public class MiniRecord
{
    public int Id, UserId, Code; public string DisplayName; public long Time, Bet, Win, Total, Gold, Koin;

    public Dictionary<string, object> View() => new()
    {
        ["id"] = Id, ["displayName"] = DisplayName ?? "", ["time"] = Time, ["bet"] = Bet, ["win"] = Win, ["total"] = Total,
        ["code"] = Code, ["gold"] = Gold, ["koin"] = Koin,
    };
}

public partial class Server
{
    public const int MiniTaiXiu = 96, MiniSpin = 97, MiniPoker = 98;

    /// <summary>Subscribers per game, by user id.</summary>
    public readonly Dictionary<int, Dictionary<int, MiniSub>> MiniSubs = new() { [MiniTaiXiu] = new(), [MiniSpin] = new(), [MiniPoker] = new() };
    /// <summary>Rounds played per game, newest first; jackpot wins per game, newest first.</summary>
    public readonly Dictionary<int, List<MiniRecord>> MiniRounds = new() { [MiniTaiXiu] = new(), [MiniSpin] = new(), [MiniPoker] = new() };
    public readonly Dictionary<int, List<MiniRecord>> MiniJackpotWins = new() { [MiniTaiXiu] = new(), [MiniSpin] = new(), [MiniPoker] = new() };
    public long LuckyJackpot;
    /// <summary>Mini poker jackpots by bet.</summary>
    public readonly Dictionary<int, long> PokerJackpots = new();
    int miniRoundCount;

    // lucky spin wheels: prize of each face (face n = index n - 1) and its weight
    static readonly long[] LargeKoin = { 0, 0, 1000, 0, 2000, 500, 5000, 0, 1000, 10000, 500, 20000 }; // face 1: jackpot
    static readonly double[] LargeWeight = { 0, 20, 12, 20, 8, 15, 4, 20, 12, 2, 15, 1 };
    static readonly long[] SmallGold = { 0, 100, 0, 200, 500, 0, 1000, 2000 };
    static readonly double[] SmallWeight = { 15, 30, 15, 20, 8, 15, 4, 2 };

    // mini poker: multiplier of the bet by hand rank (0 nothing, 1 pair of J or better, 2 two pairs, 3 three of a
    // kind, 4 straight, 5 flush, 6 full house, 7 four of a kind, 8 straight flush, 9 royal flush = jackpot)
    static readonly double[] PokerPays = { 0, 1.5, 4, 10, 20, 30, 60, 200, 2000, 2000 };

    [Setup]
    void SetupMinigames()
    {
        LuckyJackpot = (long)Setting("LUCKYSPIN_JACKPOT", 100000);
        foreach (var id in new[] { MiniTaiXiu, MiniSpin, MiniPoker })
            Handlers[id] = (c, r) => OnMinigame(c, id, r);
        TaiXiuStartRound();
    }

    void MiniError(Client c, int game, int rc, int type, string desc) => Reply(c, game, rc, new { type, desc });

    void OnMinigame(Client c, int game, JsonElement r)
    {
        var u = c.User;
        int type = r.Int("type");
        MiniSubs[game].TryGetValue(u.Id, out var sub);
        if (sub != null && sub.Session != u.Session) sub = null;
        switch (type)
        {
            case 23:
                {
                    int chipType = r.Int("chipType", 1) == 0 ? 0 : 1, bet = r.Int("bet");
                    if (game == MiniPoker && bet <= 0) bet = 100;
                    if (game == MiniSpin) bet = (int)Setting("LUCKYSPIN_PRICE", 200);
                    sub = MiniSubs[game][u.Id] = new MiniSub { User = u, Session = u.Session, Bet = bet, ChipType = chipType };
                    var body = game == MiniTaiXiu ? TaiXiuView(23) : new Dictionary<string, object> { ["type"] = 23 };
                    body["jackpot"] = (int)MiniJackpot(game, bet);
                    body["gold"] = u.Gold;
                    body["koin"] = u.Koin;
                    body["bet"] = bet;
                    Reply(c, game, RC.OK, body);
                    return;
                }
            case 24:
            case 6:
                MiniSubs[game].Remove(u.Id);
                Reply(c, game, RC.OK, new { type });
                return;
            case 221:
                Reply(c, game, RC.OK, new { type, history = MiniJackpotWins[game].Take(50).Select(h => h.View()).ToList() });
                return;
            case 222:
                Reply(c, game, RC.OK, new { type, history = MiniRounds[game].Where(h => h.UserId == u.Id).Take(50).Select(h => h.View()).ToList() });
                return;
            case 202 when game == MiniSpin && sub != null: LuckySpin(c, sub); return;
            case 202 when game == MiniPoker && sub != null: PokerDeal(c, sub); return;
        }
        MiniError(c, game, RC.BAD_REQUEST, type, sub == null ? "not subscribed" : "not supported");
    }

    long MiniJackpot(int game, int bet)
    {
        if (game == MiniSpin) return LuckyJackpot;
        if (game != MiniPoker) return 0;
        if (!PokerJackpots.TryGetValue(bet, out var j)) PokerJackpots[bet] = j = PokerSeed(bet);
        return j;
    }

    long PokerSeed(int bet) => (long)(bet * Setting("MINIPOKER_JACKPOT_TIMES", 5000));

    /// <summary>Notify 62 {jackpot} to the game's subscribers (mini poker: those at that bet).</summary>
    void MiniJackpotChanged(int game, int bet)
    {
        var body = new { jackpot = (int)Math.Min(MiniJackpot(game, bet), int.MaxValue) };
        foreach (var s in MiniSubs[game].Values.ToList())
            if (s.User.Session == s.Session && (game != MiniPoker || s.Bet == bet)) Notify(s.User, 62, body);
    }

    MiniRecord AddRound(int game, User u, long bet, long win, long total, int code)
    {
        var rec = new MiniRecord
        {
            Id = ++miniRoundCount, UserId = u.Id, DisplayName = u.DisplayName, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            Bet = bet, Win = win, Total = total, Code = code,
        };
        var list = MiniRounds[game];
        list.Insert(0, rec);
        if (list.Count > 2000) list.RemoveAt(list.Count - 1);
        return rec;
    }

    int DrawIndex(double[] weights)
    {
        double x = Rng.NextDouble() * weights.Sum();
        for (int i = 0; i < weights.Length; i++)
            if ((x -= weights[i]) < 0) return i;
        return weights.Length - 1;
    }

    // ---------------------------------------------------------------- lucky spin
    void LuckySpin(Client c, MiniSub sub)
    {
        var u = c.User;
        long price = sub.Bet;
        if (u.Balance(sub.ChipType) < price) { MiniError(c, MiniSpin, RC.NOT_ENOUGH, 202, "not enough money"); return; }
        ChangeBalance(u, sub.ChipType, -price);
        LuckyJackpot += (long)Math.Floor(price * Setting("LUCKYSPIN_JACKPOT_RATE", 0.05));

        var lw = (double[])LargeWeight.Clone();
        lw[0] = Setting("LUCKYSPIN_JACKPOT_WEIGHT", 0.01);
        int large = DrawIndex(lw), small = DrawIndex(SmallWeight);
        bool isJackpot = large == 0;
        long winKoin = LargeKoin[large], winGold = SmallGold[small], jackpotWon = 0;
        if (isJackpot)
        {
            jackpotWon = LuckyJackpot;
            winGold += jackpotWon;
            LuckyJackpot = (long)Setting("LUCKYSPIN_JACKPOT", 100000);
        }
        if (winKoin > 0) ChangeBalance(u, 0, winKoin);
        if (winGold > 0) ChangeBalance(u, 1, winGold);

        long paidGold = sub.ChipType == 1 ? price : 0;
        var rec = AddRound(MiniSpin, u, price, winGold, winGold - paidGold, isJackpot ? 1 : winGold > paidGold ? 3 : winGold == paidGold ? 4 : 0);
        rec.Gold = winGold;
        rec.Koin = winKoin;
        if (isJackpot)
        {
            MiniJackpotWins[MiniSpin].Insert(0, rec);
            Trace($"user {u.Id} won the lucky spin jackpot {jackpotWon}");
        }
        Reply(c, MiniSpin, RC.OK, new Dictionary<string, object>
        {
            ["type"] = 202, ["vi"] = new { largFace = large + 1, smallFace = small + 1 }, ["winChips"] = winKoin, ["winGolds"] = winGold,
            ["isWinJackpot"] = isJackpot, ["jackpot"] = (int)Math.Min(LuckyJackpot, int.MaxValue), ["gold"] = u.Gold, ["koin"] = u.Koin, ["bet"] = price,
        });
        MiniJackpotChanged(MiniSpin, 0);
    }

    // ---------------------------------------------------------------- mini poker
    void PokerDeal(Client c, MiniSub sub)
    {
        var u = c.User;
        int bet = sub.Bet;
        if (u.Balance(sub.ChipType) < bet) { MiniError(c, MiniPoker, RC.NOT_ENOUGH, 202, "not enough money"); return; }
        ChangeBalance(u, sub.ChipType, -bet);
        PokerJackpots[bet] = MiniJackpot(MiniPoker, bet) + (long)Math.Floor(bet * Setting("MINIPOKER_JACKPOT_RATE", 0.02));

        // five cards of a fresh deck; a card is (rank - 1) * 4 + (suit - 1), rank 1 = A .. 13 = K
        var deck = Enumerable.Range(0, 52).ToList();
        var cards = new int[5];
        for (int i = 0; i < 5; i++) { int k = Rng.Next(deck.Count); cards[i] = deck[k]; deck.RemoveAt(k); }
        int hand = PokerHand(cards);
        bool isJackpot = hand >= (int)Setting("MINIPOKER_JACKPOT_HAND", 9);
        long win = (long)Math.Floor(bet * PokerPays[hand]), jackpotWon = 0;
        if (isJackpot)
        {
            jackpotWon = PokerJackpots[bet];
            win = jackpotWon;
            PokerJackpots[bet] = PokerSeed(bet);
        }
        if (win > 0) ChangeBalance(u, sub.ChipType, win);

        var rec = AddRound(MiniPoker, u, bet, win, win - bet, isJackpot ? 1 : win >= bet ? 3 : 0);
        if (sub.ChipType == 1) rec.Gold = win; else rec.Koin = win;
        if (isJackpot)
        {
            MiniJackpotWins[MiniPoker].Insert(0, rec);
            Trace($"user {u.Id} won the mini poker jackpot {jackpotWon}");
        }
        Reply(c, MiniPoker, RC.OK, new Dictionary<string, object>
        {
            ["type"] = 202, ["cards"] = cards, ["hand"] = hand, ["winGolds"] = sub.ChipType == 1 ? win : 0, ["winChips"] = sub.ChipType == 0 ? win : 0,
            ["isWinJackpot"] = isJackpot, ["jackpot"] = (int)Math.Min(PokerJackpots[bet], int.MaxValue), ["gold"] = u.Gold, ["koin"] = u.Koin, ["bet"] = bet,
        });
        MiniJackpotChanged(MiniPoker, bet);
    }

    /// <summary>Rank of a five-card hand (see PokerPays).</summary>
    public static int PokerHand(int[] cards)
    {
        var ranks = cards.Select(x => x / 4 + 1).ToArray();
        bool flush = cards.Select(x => x % 4).Distinct().Count() == 1;
        var counts = ranks.GroupBy(x => x).Select(g => g.Count()).OrderByDescending(n => n).ToArray();
        var distinct = ranks.Distinct().OrderBy(x => x).ToArray();
        bool broadway = distinct.SequenceEqual(new[] { 1, 10, 11, 12, 13 });
        bool straight = distinct.Length == 5 && (distinct[4] - distinct[0] == 4 || broadway);
        if (straight && flush) return broadway ? 9 : 8;
        if (counts[0] == 4) return 7;
        if (counts[0] == 3 && counts[1] == 2) return 6;
        if (flush) return 5;
        if (straight) return 4;
        if (counts[0] == 3) return 3;
        if (counts[0] == 2 && counts[1] == 2) return 2;
        if (counts[0] == 2 && ranks.GroupBy(x => x).Any(g => g.Count() == 2 && (g.Key == 1 || g.Key >= 11))) return 1;
        return 0;
    }

    // ---------------------------------------------------------------- tai xiu
    public int TxMatch;
    /// <summary>True while bets are taken; then the dice (TxFaces) show until the next round.</summary>
    public bool TxBetting;
    public double TxEnds;
    public int[] TxFaces;

    Dictionary<string, object> TaiXiuView(int type)
    {
        var d = new Dictionary<string, object>
        {
            ["type"] = type, ["matchId"] = TxMatch, ["timeCountDown"] = (int)Math.Max(0, Math.Ceiling(TxEnds - Now)),
            ["totalTai"] = 0, ["totalXiu"] = 0, ["countTai"] = 0, ["countXiu"] = 0, // this stand-in takes no tai xiu bets
            ["faces"] = TxFaces ?? new int[0], ["betting"] = TxBetting,
        };
        return d;
    }

    void TaiXiuNotify(int type)
    {
        foreach (var s in MiniSubs[MiniTaiXiu].Values.ToList())
            if (s.User.Session == s.Session) Notify(s.User, 59, TaiXiuView(type));
    }

    void TaiXiuStartRound()
    {
        TxMatch++;
        TxBetting = true;
        TxFaces = null;
        double secs = Setting("TAIXIU_BET_SECONDS", 50);
        TxEnds = Now + secs;
        TaiXiuNotify(2);
        After(secs, TaiXiuEndRound);
    }

    void TaiXiuEndRound()
    {
        TxBetting = false;
        TxFaces = new[] { Rng.Next(1, 7), Rng.Next(1, 7), Rng.Next(1, 7) };
        double secs = Setting("TAIXIU_RESULT_SECONDS", 15);
        TxEnds = Now + secs;
        TaiXiuNotify(3);
        After(secs, TaiXiuStartRound);
    }
}
