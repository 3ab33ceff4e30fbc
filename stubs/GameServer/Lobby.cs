// Stand-in for the game's server (stubs/GameServer): games, lobbies and rooms. Lobby list, subscribe, table
// lists, create / join / leave / quick join, invitations (notify 21), players waiting in the lobby, owner changes,
// and the Room base class that game rooms extend (Casino, Ba Cay / Lieng, Slot rooms live in their own files).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer;

/// <summary>A table. Game rooms subclass it and override the virtual members; RoomKinds[lobbyName] makes them.
/// All members run under Server.Gate.</summary>
public class Room
{
    public readonly Server S;
    public readonly LobbyDef Lobby;
    public int Id, Bet, ChipType, MaxPlayer;
    public bool Locked, Started;
    /// <summary>Shared tables (casino, slot) stay when empty.</summary>
    public bool Persistent;
    public User Owner;
    public readonly List<User> Players = new();

    public Room(Server s, LobbyDef lobby) { S = s; Lobby = lobby; MaxPlayer = lobby?.maxPlayer ?? 4; }

    /// <summary>Balance needed to sit at this table.</summary>
    public virtual long MinBalance => (Lobby?.minBalance ?? S.Data.min_balance_times_bet) * (long)Bet;

    /// <summary>0 if the user may join, else the result code for joinRoom (15 not enough money, 16 full).</summary>
    public virtual int CanJoin(User u) =>
        Players.Count >= MaxPlayer ? RC.ROOM_FULL : u.Balance(ChipType) < MinBalance ? RC.NOT_ENOUGH_MONEY : RC.OK;

    /// <summary>True while the user is in a hand (no transfers, for instance).</summary>
    public virtual bool IsPlaying(User u) => Started && Players.Contains(u);

    /// <summary>RoomInfo fields; subclasses add theirs (state, slots, timeCountDown, funds...).</summary>
    public virtual Dictionary<string, object> Info() => new()
    {
        ["id"] = Id, ["chipType"] = ChipType, ["bet"] = Bet, ["started"] = Started, ["locked"] = Locked,
        ["max_player"] = MaxPlayer, ["lobbyId"] = Lobby?.id ?? 0, ["ownerId"] = Owner?.Id ?? 0,
    };

    /// <summary>A player as the room shows it (UserData plus owner flag); subclasses add properties etc.</summary>
    public virtual Dictionary<string, object> UserView(User u) => S.UserData(u, false, this);

    public virtual List<Dictionary<string, object>> UsersView() => Players.Select(UserView).ToList();

    /// <summary>The Room the client gets on joinRoom (and notify 1): {room: RoomInfo, users: [UserData]}.</summary>
    public virtual object Snapshot() => new Dictionary<string, object> { ["room"] = Info(), ["users"] = UsersView() };

    /// <summary>After u sat down (the joinRoom reply is already sent): the others get notify 1.</summary>
    public virtual void OnJoined(User u) => S.Broadcast(this, 1, Snapshot(), u);

    /// <summary>After u left: the others get notify 2 (TurnData userId); a new owner gets notify 17.</summary>
    public virtual void OnLeft(User u)
    {
        S.Broadcast(this, 2, new { userId = u.Id });
        if (Owner == u)
        {
            Owner = Players.FirstOrDefault();
            if (Owner != null) S.Broadcast(this, 17, new { userId = Owner.Id });
        }
    }

    /// <summary>Request 28 (game action, payload field "type" = the game request code).</summary>
    public virtual void OnAction(Client c, int type, JsonElement req)
    {
        if (type == 220) // GET_PLAYERS_IN_ROOM: UpdatePeerData
        {
            S.Reply(c, Req.GameAction, RC.OK, new Dictionary<string, object> { ["type"] = 220, ["users"] = UsersView() });
            return;
        }
        Error(c, type, RC.BAD_REQUEST, "not supported at this table");
    }

    /// <summary>An error answer to a game action: request type 28 with BadData {type, desc} (rc 4 bad request,
    /// 24 / 15 not enough money, 32 too many doors...).</summary>
    public void Error(Client c, int gameType, int rc, string desc) => S.Reply(c, Req.GameAction, rc, new { type = gameType, desc = desc ?? "" });

    /// <summary>Request 29 (room snapshot for a client that (re)opens the table scene).</summary>
    public virtual void OnGetRoomInfo(Client c, JsonElement req) => S.Reply(c, Req.GetRoomInfo, RC.OK, Snapshot());

    /// <summary>Called by the tick thread (now = Server.Now, seconds).</summary>
    public virtual void Tick(double now) { }

    /// <summary>When the room is dropped (last player left a non-persistent room).</summary>
    public virtual void OnClosed() { }
}

public partial class Server
{
    public readonly Dictionary<int, Room> Rooms = new();
    /// <summary>Room makers per lobby name (game files register theirs); others get a plain Room.</summary>
    public readonly Dictionary<string, Func<LobbyDef, Room>> RoomKinds = new();
    int nextRoomId = 1;

    /// <summary>Creates a room in a lobby (id: a fixed one for slot machines, else the next free).</summary>
    public Room CreateRoom(LobbyDef lobby, int bet, int chipType, User owner = null, int maxPlayer = 0, int fixedId = 0)
    {
        var r = RoomKinds.TryGetValue(lobby.name, out var make) ? make(lobby) : new Room(this, lobby);
        if (fixedId > 0) r.Id = fixedId;
        else { while (Rooms.ContainsKey(nextRoomId) || Data.lobbies.Any(l => l.slots.Any(s => s.id == nextRoomId))) nextRoomId++; r.Id = nextRoomId++; }
        r.Bet = bet;
        r.ChipType = chipType;
        if (maxPlayer > 0) r.MaxPlayer = maxPlayer;
        r.Owner = owner;
        r.Persistent = lobby.shared;
        Rooms[r.Id] = r;
        Trace($"room {r.Id} ({lobby.name}, bet {bet}, chip {chipType}) created");
        return r;
    }

    /// <summary>Seats u in r (leaving any other room) and answers with the Room under reply type 22.</summary>
    public void JoinRoom(Client c, Room r)
    {
        var u = c.User;
        if (u.Room == r) { Reply(c, Req.JoinRoom, RC.OK, Own(r.Snapshot(), u)); return; }
        int rc = r.CanJoin(u);
        if (rc != RC.OK) { Reply(c, Req.JoinRoom, rc, null); DropIfEmpty(r); return; }
        if (u.Room != null) LeaveRoom(u);
        r.Players.Add(u);
        u.Room = r;
        u.LobbyId = r.Lobby.id;
        r.Owner ??= r.Persistent ? null : u;
        Trace($"user {u.Id} joined room {r.Id}");
        Reply(c, Req.JoinRoom, RC.OK, Own(r.Snapshot(), u));
        r.OnJoined(u);
    }

    /// <summary>The joiner's own entry also carries its private fields: the client keeps that entry as its user.</summary>
    static object Own(object snapshot, User u)
    {
        if (snapshot is Dictionary<string, object> d && d.GetValueOrDefault("users") is List<Dictionary<string, object>> users)
            foreach (var x in users.Where(x => Equals(x["id"], u.Id))) { x["mobile"] = u.Mobile; x["passport"] = u.Passport; }
        return snapshot;
    }

    public void LeaveRoom(User u)
    {
        var r = u.Room;
        if (r == null) return;
        r.Players.Remove(u);
        u.Room = null;
        Trace($"user {u.Id} left room {r.Id}");
        r.OnLeft(u);
        DropIfEmpty(r);
    }

    void DropIfEmpty(Room r)
    {
        if (r.Players.Count > 0 || r.Persistent || !Rooms.ContainsKey(r.Id)) return;
        Rooms.Remove(r.Id);
        r.OnClosed();
    }

    object LobbyData(LobbyDef l, User u)
    {
        var s = u != null && u.Stats.TryGetValue(l.id, out var st) ? st : new Stat();
        return new Dictionary<string, object> { ["id"] = l.id, ["name"] = l.name, ["gameId"] = l.gameId, ["order"] = l.order, ["level"] = LevelOf(s.exp), ["win"] = s.win };
    }

    [Setup(0)]
    void SetupLobby()
    {
        Handlers[Req.ListGame] = (c, r) => Reply(c, Req.ListGame, RC.OK, new { games = Data.games.Select(g => new { g.id, g.name }).ToList() });
        Handlers[Req.ListLobbies] = (c, r) =>
        {
            int gameId = r.Int("gameId", -1);
            Reply(c, Req.ListLobbies, RC.OK, new { lobbies = Data.lobbies.Where(l => gameId <= 0 || l.gameId == gameId).Select(l => LobbyData(l, c.User)).ToList() });
        };
        Handlers[Req.SubGame] = (c, r) =>
        {
            int id = r.Int("gameId");
            if (!Data.games.Any(g => g.id == id)) { Reply(c, Req.SubGame, RC.BAD_REQUEST, null); return; }
            c.User.GameId = id;
            Reply(c, Req.SubGame, RC.OK, null);
        };
        Handlers[Req.UnsubGame] = (c, r) => { c.User.GameId = 0; Reply(c, Req.UnsubGame, RC.OK, null); };
        Handlers[Req.JoinLobby] = (c, r) =>
        {
            var l = Data.Lobby(r.Int("lobbyId"));
            if (l == null) { Reply(c, Req.JoinLobby, RC.BAD_REQUEST, null); return; }
            c.User.LobbyId = l.id;
            Reply(c, Req.JoinLobby, RC.OK, null);
        };
        Handlers[Req.SubscribeLobby] = (c, r) =>
        {
            var l = Data.Lobby(r.Int("lobbyId", c.User.LobbyId));
            if (l == null) { Reply(c, Req.SubscribeLobby, RC.BAD_REQUEST, null); return; }
            var u = c.User;
            u.LobbyId = l.id;
            u.Subscribed = true;
            var bets = Data.BetsOf(l);
            long times = l.minBalance ?? Data.min_balance_times_bet;
            Reply(c, Req.SubscribeLobby, RC.OK, new
            {
                listBet = new { bets.gold, bets.koin },
                listBetAvailable = new { gold = bets.gold.Where(b => u.Gold >= b * times).ToList(), koin = bets.koin.Where(b => u.Koin >= b * times).ToList() },
            });
        };
        Handlers[Req.UnsubscribeLobby] = (c, r) => { c.User.Subscribed = false; Reply(c, Req.UnsubscribeLobby, RC.OK, null); };
        Handlers[Req.LeaveLobby] = (c, r) => { c.User.LobbyId = 0; c.User.Subscribed = false; Reply(c, Req.LeaveLobby, RC.OK, null); };

        Handlers[Req.ListRoom] = (c, r) =>
        {
            int lobbyId = r.Int("lobbyId", c.User.LobbyId), type = r.Int("type", 1);
            var rooms = Rooms.Values.Where(x => x.Lobby.id == lobbyId && x.ChipType == type && x.Players.Count > 0).OrderBy(x => x.Bet).ThenBy(x => x.Id);
            Reply(c, Req.ListRoom, RC.OK, new
            {
                rooms = rooms.Select(x => new { id = x.Id, bet = x.Bet, max_player = x.MaxPlayer, curr_num_of_player = x.Players.Count, locked = x.Locked, started = x.Started }).ToList()
            });
        };
        Handlers[Req.GetRooms] = (c, r) =>
        {
            var l = Data.Lobby(r.Int("lobbyId", c.User.LobbyId));
            if (l == null) { Reply(c, Req.GetRooms, RC.BAD_REQUEST, null); return; }
            Reply(c, Req.GetRooms, RC.OK, new
            {
                rooms = l.slots.Select(s => new { id = s.id, bet = s.bet, funds = Rooms.TryGetValue(s.id, out var room) ? SlotFunds(room, s) : s.funds }).ToList()
            });
        };
        Handlers[Req.JoinRoom] = (c, r) =>
        {
            if (r.Has("roomId")) JoinRoomById(c, r);
            else if (r.Has("maxPlayer") || r.Has("emptyRoom")) CreateTable(c, r);
            else OnQuickJoin(c, r);
        };
    }

    /// <summary>createTable {bet, type, emptyRoom, maxPlayer}: a new table in the user's lobby, owned by the user.</summary>
    void CreateTable(Client c, JsonElement r)
    {
        var l = Data.Lobby(c.User.LobbyId);
        int bet = r.Int("bet"), type = r.Int("type", 1), max = r.Int("maxPlayer", 0);
        if (l == null || l.shared || bet <= 0) { Reply(c, Req.JoinRoom, RC.BAD_REQUEST, null); return; }
        if (max <= 0 || max > l.maxPlayer) max = l.maxPlayer;
        JoinRoom(c, CreateRoom(l, bet, type == 0 ? 0 : 1, c.User, max));
    }

    /// <summary>joinRoomInviteToPlay {roomId}: the table of an invitation or of the table list.</summary>
    void JoinRoomById(Client c, JsonElement r)
    {
        if (!Rooms.TryGetValue(r.Int("roomId"), out var room) || room.Locked) { Reply(c, Req.JoinRoom, RC.NOT_FOUND, null); return; }
        JoinRoom(c, room);
    }

    [Setup(0)]
    void SetupRooms()
    {
        Handlers[Req.LeaveRoom] = (c, r) =>
        {
            var u = c.User;
            Reply(c, Req.LeaveRoom, RC.OK, new { userId = u.Id });
            LeaveRoom(u);
        };
        Handlers[Req.GetRoomInfo] = (c, r) =>
        {
            var room = c.User.Room;
            if (room == null) { Reply(c, Req.GetRoomInfo, RC.NOT_FOUND, null); return; }
            room.OnGetRoomInfo(c, r);
        };
        Handlers[Req.GameAction] = (c, r) =>
        {
            var room = c.User.Room;
            int type = r.Int("type");
            if (room == null) { Reply(c, Req.GameAction, RC.BAD_REQUEST, new { type, desc = "not in a room" }); return; }
            room.OnAction(c, type, r);
        };
        Handlers[Req.ChangeOwner] = (c, r) =>
        {
            var room = c.User.Room;
            if (room == null || room.Owner != c.User || room.Players.FirstOrDefault(p => p.Id == r.Int("userId")) is not { } to || to == c.User)
            { Reply(c, Req.ChangeOwner, RC.BAD_REQUEST, null); return; }
            room.Owner = to;
            Reply(c, Req.ChangeOwner, RC.OK, null);
            Broadcast(room, 17, new { userId = to.Id });
        };
        Handlers[Req.JoinLobbies] = (c, r) =>
        {
            // players waiting in the lobby of my table (not at a table), to invite
            var u = c.User;
            int lobbyId = u.Room?.Lobby.id ?? u.LobbyId;
            var list = Users.Values.Where(x => x != u && x.Online && x.Room == null && x.LobbyId == lobbyId).OrderBy(x => x.DisplayName).Select(x => UserData(x)).ToList();
            Reply(c, Req.JoinLobbies, RC.OK, new { users = list });
        };
        Handlers[Req.InviteToPlay] = (c, r) =>
        {
            var u = c.User;
            if (u.Room == null || !Users.TryGetValue(r.Int("friendId", r.Int("userId")), out var to) || !to.Online || to.Room != null)
            { Reply(c, Req.InviteToPlay, RC.BAD_REQUEST, null); return; }
            Reply(c, Req.InviteToPlay, RC.OK, null);
            Notify(to, 21, new Dictionary<string, object> { ["userId"] = u.Id, ["user"] = UserData(u), ["room"] = u.Room.Info() });
            Trace($"user {u.Id} invited {to.Id} to room {u.Room.Id}");
        };
    }

    /// <summary>Online players in a lobby and not at a table (e.g. for notify 14 SlotJacpot to the slot lobby).</summary>
    public List<User> LobbyUsers(int lobbyId) => Users.Values.Where(u => u.Online && u.Room == null && u.LobbyId == lobbyId).ToList();

    /// <summary>Jackpot of a slot room as the lobby shows it (the slot room may keep it in Info()["funds"]).</summary>
    static long SlotFunds(Room room, SlotRoomDef def) =>
        room.Info().TryGetValue("funds", out var f) && f != null ? Convert.ToInt64(f) : def.funds;

    /// <summary>joinRoom {bet, type}: a slot machine by stake, the shared casino table, or a free table of that
    /// stake (any affordable stake when bet is 0), else a new one.</summary>
    void OnQuickJoin(Client c, JsonElement r)
    {
        var u = c.User;
        int bet = r.Int("bet"), type = r.Int("type", 1) == 0 ? 0 : 1;
        var l = Data.Lobby(r.Int("lobbyId", u.LobbyId));
        if (l == null) { Reply(c, Req.JoinRoom, RC.BAD_REQUEST, null); return; }
        if (l.slots.Count > 0)
        {
            var def = l.slots.FirstOrDefault(s => s.bet == bet) ?? l.slots.First();
            if (!Rooms.TryGetValue(def.id, out var room)) room = CreateRoom(l, def.bet, 1, null, 0, def.id);
            JoinRoom(c, room);
            return;
        }
        if (l.shared)
        {
            if (bet <= 0) bet = Data.BetsOf(l).gold.FirstOrDefault(1000);
            var room = Rooms.Values.FirstOrDefault(x => x.Lobby == l && x.ChipType == type && x.Bet == bet) ?? CreateRoom(l, bet, type);
            JoinRoom(c, room);
            return;
        }
        long times = l.minBalance ?? Data.min_balance_times_bet;
        var candidates = Rooms.Values.Where(x => x.Lobby == l && x.ChipType == type && !x.Locked && x.Players.Count > 0 && x.CanJoin(u) == RC.OK && (bet <= 0 || x.Bet == bet))
            .OrderByDescending(x => x.Players.Count).ThenByDescending(x => x.Bet).ToList();
        if (candidates.Count > 0) { JoinRoom(c, candidates[0]); return; }
        if (bet <= 0)
        {
            var stakes = type == 1 ? Data.BetsOf(l).gold : Data.BetsOf(l).koin;
            bet = stakes.Where(b => u.Balance(type) >= b * times).DefaultIfEmpty(0).Max();
            if (bet <= 0) { Reply(c, Req.JoinRoom, RC.NOT_ENOUGH_MONEY, null); return; }
        }
        JoinRoom(c, CreateRoom(l, bet, type));
    }
}
