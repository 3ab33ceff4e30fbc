// Stand-in for the game's server (stubs/GameServer): the dice tables, Xoc Dia (XOCDIA) and Bau Cua (BAUCUA).
// One shared table per chip type and stake runs rounds on timers: DEAL, BET, WAIT, END, CALCULATE (notify 14
// CasinoTurnData {room}). Bets are request 28 {type 214, pot 1..6, bet}: the stake leaves the balance at once and
// everyone gets notify 38; {type 219} takes the player's stakes back (notify 58). At the end of WAIT the dish is
// drawn, every stake settled (ChangeBalance) and each player gets notify 10 CasinoResultData, then 14 END opens
// the dish. Request 29 gives CasinoTurnData {room, users, history}.
// Round lengths (seconds) are settings <LOBBY>_<STATE>_SECONDS, else CASINO_<STATE>_SECONDS (e.g.
// CASINO_BET_SECONDS, XOCDIA_BET_SECONDS); BAUCUA_LUCKY_CHANCE is the chance of a lucky pot in a Bau Cua round.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer;

public class CasinoRoom : Room
{
    public const int DEAL = 0, BET = 1, WAIT = 2, END = 3, CALCULATE = 4, POTS = 6, MAX_DOORS = 3, HISTORY = 60;
    static readonly string[] StateNames = { "DEAL", "BET", "WAIT", "END", "CALCULATE" };
    static readonly double[] DefaultSeconds = { 3, 15, 3, 5, 3 };
    // Xoc Dia doors: 1 even (0, 2 or 4 red), 2 odd, 3 four red, 4 four white, 5 three red, 6 three white.
    // Winnings per stake, in tenths (1:1, 1:12, 1:2.6).
    static readonly int[] XocdiaRate10 = { 0, 10, 10, 120, 120, 26, 26 };

    public readonly bool BauCua;
    public int State;
    double deadline;
    /// <summary>This round's stakes: user → stake per pot (index 1..6).</summary>
    public readonly Dictionary<User, long[]> Stakes = new();
    /// <summary>Past rounds, oldest first (CasinoVi).</summary>
    public readonly List<Dictionary<string, object>> History = new();
    bool lucky;
    int luckyPot, luckyRate;

    public CasinoRoom(Server s, LobbyDef lobby, bool bauCua) : base(s, lobby)
    {
        BauCua = bauCua;
        Persistent = true;
        Enter(DEAL);
    }

    double Seconds(int state) =>
        S.Setting($"{Lobby.name}_{StateNames[state]}_SECONDS", S.Setting($"CASINO_{StateNames[state]}_SECONDS", DefaultSeconds[state]));

    public override bool IsPlaying(User u) => Stakes.TryGetValue(u, out var a) && a.Any(x => x > 0);

    public override Dictionary<string, object> Info()
    {
        var d = base.Info();
        bool showLucky = BauCua && lucky && (State == WAIT || State == END);
        d["started"] = State != DEAL && State != CALCULATE;
        d["state"] = State;
        d["timeCountDown"] = Math.Max(0, (int)Math.Ceiling(deadline - S.Now));
        d["slots"] = Enumerable.Range(1, POTS).Select(p => new Dictionary<string, object> { ["pot"] = p, ["bet"] = Stakes.Values.Sum(a => a[p]) }).ToList();
        d["lucky"] = showLucky;
        if (showLucky) d["luckySlot"] = new Dictionary<string, object> { ["pot"] = luckyPot, ["rate"] = luckyRate };
        return d;
    }

    /// <summary>UserData plus properties.pot_bet_1..6 = the player's stakes this round.</summary>
    public override Dictionary<string, object> UserView(User u)
    {
        var d = base.UserView(u);
        Stakes.TryGetValue(u, out var a);
        d["properties"] = Enumerable.Range(1, POTS).ToDictionary(p => "pot_bet_" + p, p => (object)(a?[p] ?? 0));
        return d;
    }

    public override void OnGetRoomInfo(Client c, JsonElement req) =>
        S.Reply(c, Req.GetRoomInfo, RC.OK, new Dictionary<string, object> { ["room"] = Info(), ["users"] = UsersView(), ["history"] = History });

    public override void Tick(double now)
    {
        if (now >= deadline) Enter((State + 1) % 5);
    }

    void Enter(int state)
    {
        State = state;
        deadline = S.Now + Seconds(state);
        if (state == DEAL) { Stakes.Clear(); lucky = false; }
        if (state == WAIT && BauCua && S.Rng.NextDouble() < S.Setting("BAUCUA_LUCKY_CHANCE", 0.5))
        {
            lucky = true;
            luckyPot = S.Rng.Next(1, POTS + 1);
            luckyRate = S.Rng.Next(2, 4);
        }
        if (state == END) Settle();
        S.Broadcast(this, 14, new Dictionary<string, object> { ["room"] = Info() });
    }

    public override void OnAction(Client c, int type, JsonElement req)
    {
        if (type == 214) SetBet(c, req);
        else if (type == 219) ClearBet(c);
        else base.OnAction(c, type, req);
    }

    void SetBet(Client c, JsonElement req)
    {
        var u = c.User;
        int pot = req.Int("pot");
        long amount = req.Long("bet");
        if (State != BET) { Error(c, 214, 12, "bets are closed"); return; }
        if (pot < 1 || pot > POTS || amount <= 0) { Error(c, 214, RC.BAD_REQUEST, "bad bet"); return; }
        Stakes.TryGetValue(u, out var mine);
        if (mine != null && mine[pot] == 0 && mine.Count(x => x > 0) >= MAX_DOORS) { Error(c, 214, RC.MAX_DOORS, "max 3 doors"); return; }
        if (u.Balance(ChipType) < amount) { Error(c, 214, RC.NOT_ENOUGH_MONEY, "not enough money"); return; }
        if (mine == null) Stakes[u] = mine = new long[POTS + 1];
        mine[pot] += amount;
        S.ChangeBalance(u, ChipType, -amount);
        S.Broadcast(this, 38, new Dictionary<string, object> { ["user"] = UserView(u), ["bet"] = amount, ["pot"] = pot, ["room"] = Info() });
    }

    void ClearBet(Client c)
    {
        var u = c.User;
        if (State != BET) { Error(c, 219, 12, "bets are closed"); return; }
        if (Stakes.Remove(u, out var mine)) S.ChangeBalance(u, ChipType, mine.Sum());
        S.Broadcast(this, 58, new Dictionary<string, object> { ["user"] = UserView(u), ["room"] = Info() });
    }

    /// <summary>Winnings (besides the stake returned) on a pot for a stake, given the faces; 0 = the pot lost.</summary>
    long Winnings(int pot, long stake, List<int> faces)
    {
        if (BauCua)
        {
            int n = faces.Count(f => f == pot);
            return stake * n * (lucky && pot == luckyPot && n > 0 ? luckyRate : 1);
        }
        int red = faces.Sum();
        bool win = pot switch
        {
            1 => red % 2 == 0, 2 => red % 2 == 1, 3 => red == 4, 4 => red == 0, 5 => red == 3, 6 => red == 1, _ => false,
        };
        return win ? stake * XocdiaRate10[pot] / 10 : 0;
    }

    bool Wins(int pot, List<int> faces) => Winnings(pot, 1000, faces) > 0;

    /// <summary>Draws the dish, pays every stake and sends each player notify 10 CasinoResultData.</summary>
    void Settle()
    {
        var faces = BauCua ? Enumerable.Range(0, 3).Select(_ => S.Rng.Next(1, 7)).ToList() : Enumerable.Range(0, 4).Select(_ => S.Rng.Next(2)).ToList();
        int mainPot = BauCua ? faces[0] : faces.Sum() % 2 == 0 ? 1 : 2;
        var vi = new Dictionary<string, object> { ["mainPot"] = mainPot, ["faces"] = faces };
        History.Add(vi);
        if (History.Count > HISTORY) History.RemoveAt(0);

        var winPots = Enumerable.Range(1, POTS).Where(p => Wins(p, faces)).ToList();
        var paidOnPot = new long[POTS + 1];
        var results = new Dictionary<User, (long net, List<object> slots)>();
        foreach (var (u, stakes) in Stakes)
        {
            long staked = stakes.Sum(), paid = 0;
            var mine = new List<object>();
            foreach (int p in winPots)
            {
                if (stakes[p] <= 0) continue;
                long w = Winnings(p, stakes[p], faces);
                paid += stakes[p] + w;
                paidOnPot[p] += w;
                mine.Add(new Dictionary<string, object> { ["pot"] = p, ["bet"] = w });
            }
            if (staked == 0) continue;
            S.ChangeBalance(u, ChipType, paid);
            long net = paid - staked;
            S.RecordGame(u, Lobby.id, Math.Sign(net), net);
            results[u] = (net, mine);
        }
        if (results.Count > 0)
            S.Trace($"room {Id} {Lobby.name} round: faces [{string.Join(",", faces)}], " +
                    string.Join(", ", results.Select(r => $"user {r.Key.Id} {(r.Value.net >= 0 ? "+" : "")}{r.Value.net}")));

        var slots = winPots.Select(p => new Dictionary<string, object> { ["pot"] = p, ["bet"] = paidOnPot[p] }).ToList();
        foreach (var u in Players.ToArray())
        {
            results.TryGetValue(u, out var r);
            S.Notify(u, 10, new Dictionary<string, object>
            {
                ["vi"] = vi, ["slots"] = slots, ["userSlots"] = r.slots ?? new List<object>(), ["user"] = UserView(u), ["win"] = r.net,
            });
        }
    }
}

public partial class Server
{
    [Setup]
    void SetupCasino()
    {
        RoomKinds["XOCDIA"] = lobby => new CasinoRoom(this, lobby, false);
        RoomKinds["BAUCUA"] = lobby => new CasinoRoom(this, lobby, true);
    }
}
