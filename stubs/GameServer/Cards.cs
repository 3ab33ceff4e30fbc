// Stand-in for the game's server (stubs/GameServer): the three-card tables, Ba Cay (BACAY), Ba Cay Ga (BACAY_GA)
// and Lieng (LIENG). A house player ("Nhà cái") sits at a table as soon as someone does and owns it (a table
// made with createTable stays its maker's), so one client can play a hand; it leaves with the last player. A
// hand starts by itself CARD_START_SECONDS after a join or the last hand: each player dealt gets notify 6
// TurnData {cards, room}.
//   - BACAY: the owner is the banker. Before a hand, a player sets a stake of 1..10 times the table bet (request
//     28 {type 214, bet} → notify 38 {user, bet}); shows the hand with {type 204, cards} (notify 11 {userId,
//     cards}); the hand ends when every player has shown, or after BACAY_SHOW_SECONDS: each player wins or loses
//     the stake against the banker.
//   - BACAY_GA: everyone puts the table bet into the chicken pot (notify 39 {room.koinGA, users}); best hand
//     takes the pot.
//   - LIENG: everyone antes the table bet (notify 39), then one betting round in seat order: SET_TURN 13
//     {userId, interval = LIENG_TURN_SECONDS}; raise {type 215, bet} (clamped to 1..10 times the table bet, on top
//     of the highest stake) → 40, call {216} → 41, fold {217} → 42, each with {userId, bet, user, room}; a timed
//     out turn folds (or checks when nothing is owed); the house moves after CARD_HOUSE_SECONDS. When the round
//     is settled: 43 {room}; the best hand not folded takes the pot.
// Every hand ends with notify 10 CardResultData {room, hands: [{user, cards, chip}]}.
// Hand order: sap (three of a kind), then (LIENG only) lieng (a run, A-2-3 and Q-K-A included), then three
// face cards, then points (sum mod 10, 10/J/Q/K count 0, A 1); ties by the highest card, suit first (diamonds,
// hearts, spades, clubs), then rank (A high).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer;

public class CardRoom : Room
{
    public readonly User House;
    public bool IsBaCay => Lobby.name == "BACAY";
    public bool IsLieng => Lobby.name == "LIENG";

    /// <summary>Players dealt into the hand (seat order) and their cards {card 1..13, face 1..4}.</summary>
    public readonly List<User> Dealt = new();
    public readonly Dictionary<User, (int card, int face)[]> Hands = new();
    /// <summary>Money each player has in this hand (BACAY: the stake against the banker).</summary>
    public readonly Dictionary<User, long> Stake = new();
    /// <summary>BACAY stakes chosen before a hand (default: the table bet).</summary>
    public readonly Dictionary<User, long> Bets = new();
    public readonly HashSet<User> Shown = new(), Folded = new(), Acted = new();
    public long Pot, CurrentMax;
    public User Turn;
    bool houseRaised;
    double next = -1;

    public CardRoom(Server s, LobbyDef lobby) : base(s, lobby)
    {
        House = new User { DisplayName = "Nhà cái", UserName = "house", Avatar = "1", Gold = 1_000_000_000_000, Koin = 1_000_000_000_000 };
    }

    IEnumerable<User> Real => Players.Where(p => p != House);

    public override bool IsPlaying(User u) => Started && Hands.ContainsKey(u);

    /// <summary>The house sits down (and takes the table if nobody owns it) before the first player does.</summary>
    public override int CanJoin(User u)
    {
        bool seated = Players.Contains(House);
        if (Players.Count + (seated ? 0 : 1) >= MaxPlayer) return RC.ROOM_FULL;
        int rc = base.CanJoin(u);
        if (rc != RC.OK) return rc;
        if (!seated)
        {
            House.Id = 1_000_000_000 + Id;
            Players.Add(House);
        }
        Owner ??= House;
        return RC.OK;
    }

    public override Dictionary<string, object> Info()
    {
        var d = base.Info();
        d["koinGA"] = Pot;
        return d;
    }

    public override void OnJoined(User u)
    {
        base.OnJoined(u);
        ScheduleStart();
    }

    public override void OnLeft(User u)
    {
        base.OnLeft(u);
        Bets.Remove(u);
        if (Started && IsLieng && Hands.ContainsKey(u) && !Folded.Contains(u))
        {
            Folded.Add(u);
            if (BettingDone()) Settled();
            else if (Turn == u) NextTurn();
        }
        if (!Real.Any())
        {
            if (Started) EndHand();
            Players.Remove(House);
            next = -1;
        }
    }

    /// <summary>A player who comes back to the table scene mid-hand gets the hand (and the turn) again.</summary>
    public override void OnGetRoomInfo(Client c, JsonElement req)
    {
        base.OnGetRoomInfo(c, req);
        var u = c.User;
        // Ba Cay stakes: the newcomer learns everyone's (its own starts at the table bet), the others learn its.
        if (IsBaCay)
            foreach (var p in Real)
            {
                var bet = new Dictionary<string, object> { ["user"] = UserView(p), ["bet"] = BetOf(p) };
                if (p == u) S.Broadcast(this, 38, bet); else S.Notify(c, 38, bet);
            }
        if (!Started || !Hands.TryGetValue(u, out var hand)) return;
        S.Notify(c, 6, new Dictionary<string, object> { ["cards"] = CardsOf(hand), ["room"] = Info() });
        if (IsLieng && Turn != null)
            S.Notify(c, 13, new Dictionary<string, object> { ["userId"] = Turn.Id, ["interval"] = Math.Max(1, (int)Math.Ceiling(next - S.Now)) });
    }

    public override void Tick(double now)
    {
        if (next < 0 || now < next) return;
        next = -1;
        if (!Started) Deal();
        else if (!IsLieng) EndHand();
        else if (Turn == House) HouseMove();
        else if (Turn != null) Move(Turn, Stake[Turn] < CurrentMax ? 217 : 216, 0);
    }

    void ScheduleStart()
    {
        if (!Started && next < 0 && Real.Any() && Players.Count >= 2)
            next = S.Now + S.Setting("CARD_START_SECONDS", 5);
    }

    long BetOf(User u) => IsBaCay ? (Bets.TryGetValue(u, out var b) ? b : Bet) : Bet;

    static List<object> CardsOf((int card, int face)[] hand) =>
        hand.Select(x => (object)new Dictionary<string, object> { ["card"] = x.card, ["face"] = x.face }).ToList();

    // ---------------------------------------------------------------- a hand
    void Deal()
    {
        var dealt = Players.Where(p => p == House || p.Balance(ChipType) >= BetOf(p)).ToList();
        if (dealt.Count < 2 || !dealt.Any(p => p != House)) { ScheduleStart(); return; }
        Started = true;
        Dealt.Clear(); Hands.Clear(); Stake.Clear(); Shown.Clear(); Folded.Clear(); Acted.Clear();
        Pot = 0; CurrentMax = 0; Turn = null; houseRaised = false;
        var deck = (from c in Enumerable.Range(1, 13) from f in Enumerable.Range(1, 4) select (c, f)).OrderBy(_ => S.Rng.Next()).ToList();
        int i = 0;
        foreach (var p in dealt)
        {
            Dealt.Add(p);
            Hands[p] = deck.Skip(3 * i++).Take(3).ToArray();
            Stake[p] = IsBaCay ? (p == Owner ? 0 : BetOf(p)) : Bet;
        }
        if (!IsBaCay)
        {
            // the chicken pot (Ba Cay Ga) or Lieng's ante
            foreach (var p in Dealt) { S.ChangeBalance(p, ChipType, -Bet); Pot += Bet; }
            CurrentMax = Bet;
            S.Broadcast(this, 39, new Dictionary<string, object> { ["room"] = Info(), ["users"] = Dealt.Select(UserView).ToList() });
        }
        foreach (var p in Players.ToArray())
            S.Notify(p, 6, new Dictionary<string, object> { ["cards"] = Hands.TryGetValue(p, out var h) ? CardsOf(h) : new List<object>(), ["room"] = Info() });
        S.Trace($"room {Id} {Lobby.name}: hand dealt to {string.Join(",", Dealt.Select(p => p.Id))}");
        if (IsLieng) { Turn = null; NextTurn(); }
        else next = S.Now + S.Setting("BACAY_SHOW_SECONDS", 20);
    }

    public override void OnAction(Client c, int type, JsonElement req)
    {
        var u = c.User;
        switch (type)
        {
            case 214:
                if (!IsBaCay) { Error(c, type, RC.BAD_REQUEST, "no stakes at this table"); return; }
                if (Started) { Error(c, type, 12, "the hand is in play"); return; }
                if (u == Owner) { Error(c, type, RC.BAD_REQUEST, "the banker does not stake"); return; }
                long bet = Math.Clamp(req.Long("bet"), Bet, 10L * Bet);
                if (u.Balance(ChipType) < bet) { Error(c, type, RC.NOT_ENOUGH, "not enough money"); return; }
                Bets[u] = bet;
                S.Broadcast(this, 38, new Dictionary<string, object> { ["user"] = UserView(u), ["bet"] = bet });
                return;
            case 204:
                Show(c, req);
                return;
            case 215: case 216: case 217:
                if (!IsLieng || !Started || Turn != u) { Error(c, type, RC.BAD_REQUEST, "not your turn"); return; }
                Move(u, type, req.Long("bet"));
                return;
        }
        base.OnAction(c, type, req);
    }

    void Show(Client c, JsonElement req)
    {
        var u = c.User;
        if (IsLieng || !Started || !Hands.TryGetValue(u, out var hand) || Shown.Contains(u)) { Error(c, 204, RC.BAD_REQUEST, "nothing to show"); return; }
        var cards = req.Obj("cards");
        var sent = cards.ValueKind == JsonValueKind.Array ? cards.EnumerateArray().Select(x => (x.Int("card"), x.Int("face"))).ToList() : new();
        if (sent.Count != hand.Length || !hand.All(sent.Contains)) { Error(c, 204, RC.BAD_REQUEST, "not your hand"); return; }
        Shown.Add(u);
        S.Broadcast(this, 11, new Dictionary<string, object> { ["userId"] = u.Id, ["cards"] = CardsOf(hand) });
        if (Dealt.Where(p => p != House).All(Shown.Contains)) EndHand();
    }

    // ---------------------------------------------------------------- Lieng's betting round
    IEnumerable<User> Active => Dealt.Where(p => !Folded.Contains(p) && Players.Contains(p));

    bool BettingDone()
    {
        var active = Active.ToList();
        return active.Count <= 1 || active.All(p => Acted.Contains(p) && (Stake[p] >= CurrentMax || p.Balance(ChipType) == 0));
    }

    void NextTurn()
    {
        int from = Turn == null ? -1 : Dealt.IndexOf(Turn);
        for (int k = 1; k <= Dealt.Count; k++)
        {
            var p = Dealt[(from + k + Dealt.Count) % Dealt.Count];
            if (Folded.Contains(p) || !Players.Contains(p) || (Acted.Contains(p) && Stake[p] >= CurrentMax)) continue;
            Turn = p;
            double secs = S.Setting("LIENG_TURN_SECONDS", 15);
            S.Broadcast(this, 13, new Dictionary<string, object> { ["userId"] = p.Id, ["interval"] = (int)Math.Ceiling(secs) });
            next = S.Now + (p == House ? Math.Min(secs, S.Setting("CARD_HOUSE_SECONDS", 1.5)) : secs);
            return;
        }
        Settled();
    }

    /// <summary>A raise (215, amount = the raise), call (216) or fold (217) by the player on turn.</summary>
    void Move(User u, int type, long amount)
    {
        var body = new Dictionary<string, object> { ["userId"] = u.Id };
        if (type == 217) Folded.Add(u);
        else
        {
            long target = type == 215 ? CurrentMax + Math.Clamp(amount, Bet, 10L * Bet) : CurrentMax;
            long pay = Math.Min(Math.Max(0, target - Stake[u]), u.Balance(ChipType));
            S.ChangeBalance(u, ChipType, -pay);
            Stake[u] += pay;
            Pot += pay;
            if (Stake[u] > CurrentMax) { CurrentMax = Stake[u]; Acted.Clear(); }
            body["bet"] = Stake[u];
        }
        Acted.Add(u);
        body["user"] = UserView(u);
        body["room"] = Info();
        S.Broadcast(this, type == 215 ? 40 : type == 216 ? 41 : 42, body);
        if (BettingDone()) Settled();
        else NextTurn();
    }

    void HouseMove()
    {
        var r = Rank(Hands[House]);
        long owed = CurrentMax - Stake[House];
        if (!houseRaised && (r >= 1_000_000 || r / 1000 % 10 >= 7)) { houseRaised = true; Move(House, 215, Bet); }
        else if (owed > 0 && r < 1_000_000 && r / 1000 % 10 <= 3) Move(House, 217, 0);
        else Move(House, 216, 0);
    }

    void Settled()
    {
        Turn = null;
        S.Broadcast(this, 43, new Dictionary<string, object> { ["room"] = Info() });
        EndHand();
    }

    // ---------------------------------------------------------------- the end of a hand
    /// <summary>Category × 1e6 + points × 1e3 + highest card (suit × 100 + rank).</summary>
    long Rank((int card, int face)[] h)
    {
        var ranks = h.Select(x => x.card).OrderBy(x => x).ToArray();
        bool sap = ranks.Distinct().Count() == 1;
        bool run = ranks[1] == ranks[0] + 1 && ranks[2] == ranks[1] + 1 || ranks.SequenceEqual(new[] { 1, 12, 13 });
        int cat = sap ? 3 : IsLieng && run ? 2 : ranks.All(x => x >= 11) ? 1 : 0;
        int points = h.Sum(x => x.card >= 10 ? 0 : x.card) % 10;
        int high = h.Max(x => (x.face switch { 3 => 4, 4 => 3, 1 => 2, _ => 1 }) * 100 + (x.card == 1 ? 14 : x.card));
        return cat * 1_000_000L + points * 1000L + high;
    }

    void EndHand()
    {
        next = -1;
        Turn = null;
        var chip = Dealt.ToDictionary(p => p, p => 0L);
        if (IsBaCay)
        {
            var banker = Dealt.Contains(Owner) ? Owner : Dealt.Contains(House) ? House : Dealt[0];
            long bankerRank = Rank(Hands[banker]);
            foreach (var p in Dealt.Where(p => p != banker))
            {
                bool wins = Rank(Hands[p]) > bankerRank;
                long amount = Math.Min(Stake[p], (wins ? banker : p).Balance(ChipType));
                S.ChangeBalance(p, ChipType, wins ? amount : -amount);
                S.ChangeBalance(banker, ChipType, wins ? -amount : amount);
                chip[p] += wins ? amount : -amount;
                chip[banker] -= wins ? amount : -amount;
            }
        }
        else
        {
            var contenders = Dealt.Where(p => !Folded.Contains(p) && Players.Contains(p)).ToList();
            if (contenders.Count == 0) contenders = Dealt.Where(p => !Folded.Contains(p)).DefaultIfEmpty(Dealt[0]).ToList();
            var winner = contenders.OrderByDescending(p => Rank(Hands[p])).First();
            S.ChangeBalance(winner, ChipType, Pot);
            foreach (var p in Dealt) chip[p] = (p == winner ? Pot : 0) - Stake[p];
            Pot = 0;
        }
        Started = false;
        S.Broadcast(this, 10, new Dictionary<string, object>
        {
            ["room"] = Info(),
            ["hands"] = Dealt.Select(p => new Dictionary<string, object> { ["user"] = UserView(p), ["cards"] = CardsOf(Hands[p]), ["chip"] = chip[p] }).ToList(),
        });
        foreach (var p in Dealt.Where(p => p != House)) S.RecordGame(p, Lobby.id, Math.Sign(chip[p]), chip[p]);
        S.Trace($"room {Id} {Lobby.name}: hand over, " + string.Join(", ", Dealt.Select(p => $"user {p.Id} {(chip[p] >= 0 ? "+" : "")}{chip[p]}")));
        Dealt.Clear(); Hands.Clear(); Stake.Clear(); Shown.Clear(); Folded.Clear(); Acted.Clear();
        ScheduleStart();
    }
}

public partial class Server
{
    [Setup]
    void SetupCards()
    {
        foreach (var name in new[] { "BACAY", "BACAY_GA", "LIENG" })
            RoomKinds[name] = lobby => new CardRoom(this, lobby);
    }
}
