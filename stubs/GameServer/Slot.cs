// Stand-in for the game's server (stubs/GameServer): the slot machines of the SLOT lobby. Each machine (lobby
// "slots" in data.json: id, bet, funds = the jackpot it starts from) is a shared room; a spin (request 28, type 202)
// costs the room's bet, draws 5 reels of 3 rows at random, pays 20 lines from the pay table below (line stake =
// bet / 20), gives free spins for 3+ scatters, grows the room's jackpot by a share of each paid spin and pays it
// out on a line of five jackpot symbols. Histories: 221 the room's jackpots, 222 my spins. Jackpot changes go to
// the slot lobby and the slot rooms as notify 14 (SlotJacpot {roomId, jackpot}).
// Settings: SLOT_JACKPOT_RATE (share of a paid spin added to the jackpot, 0.02), SLOT_JACKPOT_WEIGHT (reel weight
// of the jackpot symbol, 2), SLOT_SCATTER_WEIGHT (5), SLOT_JACKPOT_NOTIFY_SECONDS (1).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer;

public class SlotRoom : Room
{
    public const int Reels = 5, Rows = 3, Scatter = 6, JackpotSymbol = 7;

    /// <summary>The 20 pay lines: the row (0 top .. 2 bottom) of each reel. Line n is Lines[n - 1].</summary>
    public static readonly int[][] Lines =
    {
        new[] { 1, 1, 1, 1, 1 }, new[] { 0, 0, 0, 0, 0 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 1, 2, 1, 0 },
        new[] { 2, 1, 0, 1, 2 }, new[] { 0, 0, 1, 2, 2 }, new[] { 2, 2, 1, 0, 0 }, new[] { 1, 0, 0, 0, 1 },
        new[] { 1, 2, 2, 2, 1 }, new[] { 1, 0, 1, 2, 1 }, new[] { 1, 2, 1, 0, 1 }, new[] { 0, 1, 0, 1, 0 },
        new[] { 2, 1, 2, 1, 2 }, new[] { 0, 1, 1, 1, 0 }, new[] { 2, 1, 1, 1, 2 }, new[] { 1, 1, 0, 1, 1 },
        new[] { 1, 1, 2, 1, 1 }, new[] { 0, 0, 2, 0, 0 }, new[] { 2, 2, 0, 2, 2 }, new[] { 0, 2, 0, 2, 0 },
    };

    /// <summary>Pays of symbols 1..7 for 3, 4, 5 in a row from the left, in line stakes (5 jackpot symbols: the jackpot).</summary>
    public static readonly Dictionary<int, int[]> Pays = new()
    {
        [1] = new[] { 5, 15, 40 }, [2] = new[] { 8, 20, 60 }, [3] = new[] { 10, 30, 100 }, [4] = new[] { 15, 50, 150 },
        [5] = new[] { 25, 100, 300 }, [JackpotSymbol] = new[] { 50, 250, 0 },
    };

    /// <summary>Free spins for 3, 4, 5+ scatters anywhere.</summary>
    public static readonly int[] FreeSpins = { 5, 10, 15 };

    public long Jackpot;
    bool jackpotDirty;
    double nextJackpotNotify;

    public SlotRoom(Server s, LobbyDef lobby) : base(s, lobby) { }

    SlotRoomDef MyDef => Lobby.slots.FirstOrDefault(d => d.id == Id) ?? new SlotRoomDef { id = Id, bet = Bet };

    public override Dictionary<string, object> Info()
    {
        if (Jackpot == 0) Jackpot = MyDef.funds;
        var d = base.Info();
        d["funds"] = (int)Math.Min(Jackpot, int.MaxValue);
        return d;
    }

    // a slot machine is one player's business: the others at the same machine are not told of joins and leaves
    public override void OnJoined(User u) { }
    public override void OnLeft(User u) { }

    string FreeKey => "slot.free." + Id;
    int FreeOf(User u) => u.Props.TryGetValue(FreeKey, out var v) ? (int)v : 0;

    public override void OnAction(Client c, int type, JsonElement req)
    {
        switch (type)
        {
            case 202: Spin(c); break;
            case 221:
                S.Reply(c, Req.GameAction, RC.OK, new { type, history = S.SlotJackpots.Where(h => h.RoomId == Id).Take(50).Select(h => h.View()).ToList() });
                break;
            case 222:
                S.Reply(c, Req.GameAction, RC.OK, new { type, history = S.SlotSpins.Where(h => h.UserId == c.User.Id).Take(50).Select(h => h.View()).ToList() });
                break;
            default: base.OnAction(c, type, req); break;
        }
    }

    void Spin(Client c)
    {
        var u = c.User;
        if (Jackpot == 0) Jackpot = MyDef.funds;
        int free = FreeOf(u);
        bool isFree = free > 0;
        if (!isFree && u.Balance(ChipType) < Bet) { Error(c, 202, RC.NOT_ENOUGH, "not enough money"); return; }
        if (isFree) u.Props[FreeKey] = --free;
        else
        {
            S.ChangeBalance(u, ChipType, -Bet);
            Jackpot += (long)Math.Floor(Bet * S.Setting("SLOT_JACKPOT_RATE", 0.02));
            jackpotDirty = true;
        }

        // the reels
        var weights = new Dictionary<int, double>
        {
            [1] = 30, [2] = 25, [3] = 20, [4] = 15, [5] = 10,
            [Scatter] = S.Setting("SLOT_SCATTER_WEIGHT", 5), [JackpotSymbol] = S.Setting("SLOT_JACKPOT_WEIGHT", 2),
        };
        var faces = new int[Reels][];
        for (int r = 0; r < Reels; r++)
        {
            faces[r] = new int[Rows];
            for (int row = 0; row < Rows; row++) faces[r][row] = Draw(weights);
        }

        // the lines: the same symbol on the first 3, 4 or 5 reels of a line
        long lineStake = Math.Max(1, Bet / Lines.Length), win = 0;
        bool isJackpot = false;
        var lines = new List<object>();
        for (int n = 0; n < Lines.Length; n++)
        {
            int sym = faces[0][Lines[n][0]], run = 1;
            while (run < Reels && faces[run][Lines[n][run]] == sym) run++;
            if (run < 3 || !Pays.TryGetValue(sym, out var pay)) continue;
            if (sym == JackpotSymbol && run == 5) isJackpot = true;
            else win += pay[run - 3] * lineStake;
            lines.Add(new { line = n + 1, matched = Enumerable.Range(0, run).Select(r => r * Rows + Lines[n][r]).ToList() });
        }
        long jackpotWon = 0;
        if (isJackpot)
        {
            jackpotWon = Jackpot;
            win += jackpotWon;
            Jackpot = MyDef.funds;
            jackpotDirty = true;
            nextJackpotNotify = 0;
        }

        // scatters anywhere: free spins (shown as line 0, which lights the cells only)
        var scatters = new List<int>();
        for (int r = 0; r < Reels; r++)
            for (int row = 0; row < Rows; row++)
                if (faces[r][row] == Scatter) scatters.Add(r * Rows + row);
        int freeWon = scatters.Count >= 3 ? FreeSpins[Math.Min(scatters.Count, 5) - 3] : 0;
        if (freeWon > 0)
        {
            free += freeWon;
            u.Props[FreeKey] = free;
            lines.Add(new { line = 0, matched = scatters });
        }

        if (win > 0) S.ChangeBalance(u, ChipType, win);
        long paid = isFree ? 0 : Bet;
        var rec = new SlotSpinRecord
        {
            Id = ++S.SlotSpinCount, UserId = u.Id, RoomId = Id, DisplayName = u.DisplayName, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            Bet = Bet, Win = win, Total = win - paid,
            Code = isJackpot ? 1 : isFree ? 2 : win > paid ? 3 : win == paid ? 4 : 0,
        };
        S.SlotSpins.Insert(0, rec);
        if (S.SlotSpins.Count > 2000) S.SlotSpins.RemoveAt(S.SlotSpins.Count - 1);
        if (isJackpot)
        {
            S.SlotJackpots.Insert(0, rec);
            S.Trace($"user {u.Id} won the jackpot {jackpotWon} of slot {Id}");
        }
        S.RecordGame(u, Lobby.id, win > paid ? 1 : win < paid ? -1 : 0, win - paid, isJackpot);

        S.Reply(c, Req.GameAction, RC.OK, new Dictionary<string, object>
        {
            ["type"] = 202, ["faces"] = faces, ["lines"] = lines, ["win"] = win, ["freeSpin"] = free, ["freeSpinWon"] = freeWon,
            ["gold"] = u.Balance(ChipType), ["jackpot"] = (int)Math.Min(Jackpot, int.MaxValue), ["isJackpot"] = isJackpot,
            ["bet"] = Bet, ["isFree"] = isFree,
        });
    }

    int Draw(Dictionary<int, double> weights)
    {
        double total = weights.Values.Sum(w => Math.Max(w, 0)), x = S.Rng.NextDouble() * total;
        foreach (var kv in weights)
        {
            x -= Math.Max(kv.Value, 0);
            if (x < 0) return kv.Key;
        }
        return weights.Keys.First();
    }

    /// <summary>Pushes the jackpot to the slot lobby and the slot rooms when it changed (at most once per
    /// SLOT_JACKPOT_NOTIFY_SECONDS).</summary>
    public override void Tick(double now)
    {
        if (!jackpotDirty || now < nextJackpotNotify) return;
        jackpotDirty = false;
        nextJackpotNotify = now + S.Setting("SLOT_JACKPOT_NOTIFY_SECONDS", 1);
        var body = new { roomId = Id, jackpot = (int)Math.Min(Jackpot, int.MaxValue) };
        var to = S.LobbyUsers(Lobby.id).Concat(S.Rooms.Values.Where(r => r.Lobby == Lobby).SelectMany(r => r.Players)).Distinct();
        foreach (var u in to) S.Notify(u, 14, body);
    }
}

/// <summary>One spin, as the histories show it (SlotHistory).</summary>
public class SlotSpinRecord
{
    public int Id, UserId, RoomId, Code; public string DisplayName; public long Time, Bet, Win, Total;

    public Dictionary<string, object> View() => new()
    {
        ["id"] = Id, ["displayName"] = DisplayName ?? "", ["time"] = Time, ["bet"] = Bet, ["win"] = Win, ["total"] = Total, ["code"] = Code, ["gold"] = Win,
    };
}

public partial class Server
{
    /// <summary>All slot spins, newest first (kept in memory, the last 2000).</summary>
    public readonly List<SlotSpinRecord> SlotSpins = new();
    /// <summary>Slot jackpot wins, newest first.</summary>
    public readonly List<SlotSpinRecord> SlotJackpots = new();
    public int SlotSpinCount;

    [Setup]
    void SetupSlot()
    {
        foreach (var l in Data.lobbies.Where(l => l.slots.Count > 0))
            RoomKinds[l.name] = lobby => new SlotRoom(this, lobby);
    }
}
