// Stand-in for the game's server (stubs/GameServer): a plain stand-in, not the real server. It speaks the
// client's wire protocol (TemplateWarpClient's frames) over TCP and answers every request from its own state, seeded
// from data.json; random draws stand where a real server would draw. This file: settings, start/stop, the
// TCP framing, sessions, the request registry, reply/notify helpers and the tick thread with timers.
//
// Extension points for game rooms (other files of this partial class):
//   - any method of Server marked [Setup] runs once at start; use it to fill Handlers / RoomKinds;
//   - Handlers[requestType] = (client, json) => ...   (request 28 goes to Room.OnAction, 29 to Room.OnGetRoomInfo);
//   - RoomKinds["XOCDIA"] = lobby => new MyRoom(this, lobby)  (subclass Room, see Lobby.cs);
//   - Reply / Notify / Broadcast / ChangeBalance / RecordGame / After / Setting.
//
// Start: `dotnet GameServer.dll` (env GAME_PORT 8888, HTTP_PORT 8081, GAME_DATA data.json beside the program,
// GS_VERBOSE=1 logs every frame). In a test: var s = Server.Start(0, 0, dataFile, settings) (0 = a free port;
// s.TcpPort / s.HttpPort tell which), s.Stop() at the end; read s.Users, s.Rooms, s.Sessions... under lock (s.Gate).
// Settings (the dictionary given to Start, else environment): SESSION_GRACE_SECONDS (45), CARD_SECONDS (2),
// TICK_MS (20), TOP_LIMIT (20), MESSAGES_PAGE (20), and the round lengths the game rooms read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using MsgPack;

namespace GameServer;

/// <summary>Marks a Server method (no parameters) that registers handlers or room kinds at start. Lower orders run
/// first: the base handlers use 0, game files keep the default 10 and so may replace a base handler.</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class SetupAttribute : Attribute
{
    public int Order { get; }
    public SetupAttribute(int order = 10) { Order = order; }
}

/// <summary>Result codes the client knows (WarpResponseResultCode and the codes its screens test).</summary>
public static class RC
{
    public const int OK = 0, AUTH_ERROR = 1, INVALID_SESSION = 2, LOCKED = 3, BAD_REQUEST = 4, USER_EXISTS = 5,
        PASSWORD_LENGTH = 7, SAME_PASSWORD = 8, PASSWORD_IS_USERNAME = 9, WRONG_PASSWORD = 10, USER_NOT_FOUND = 11,
        NOT_ENOUGH_MONEY = 15, ROOM_FULL = 16, NOT_FOUND = 19, NO_MOBILE = 20, WRONG_MOBILE = 21, NOT_ENOUGH = 24,
        TOO_MANY_ACCOUNTS = 25, CLAIM_FAIL = 26, ALREADY_CLAIMED = 27, BAD_USERNAME = 28, CASHOUT_NOT_ENOUGH = 29,
        CASHOUT_KEEP_MIN = 31, MAX_DOORS = 32, TRANSFER_IN_PLAY = 33, TRANSFER_TOO_SMALL = 34, TRANSFER_TOO_BIG = 35,
        CASHOUT_MAINTENANCE = 36, CASHOUT_OUT_OF_STOCK = 37, CASHOUT_DAILY_LIMIT = 39, CASHOUT_TOO_SMALL = 40,
        CASHOUT_TOO_BIG = 41, LOGGED_IN_ELSEWHERE = 42, GIFTCODE_UNKNOWN = 43, GIFTCODE_USED = 44;
}

/// <summary>Request types as the client's builder sends them (header byte [1], src/WarpRequestTypeCode.cs); replies
/// go out under the type TemplateWarpClient routes to the right callback.</summary>
public static class Req
{
    public const int Login = 1, SignOut = 4, UserInfo = 5, UpdateAvatar = 6, ClaimReward = 7, GetConfig = 8,
        JoinLobby = 10, SubscribeLobby = 11, UnsubscribeLobby = 12, LeaveLobby = 13, ListLobbies = 14,
        JoinLobbies = 16, ListRoom = 17, JoinRoom = 22, LeaveRoom = 25, GetRooms = 27, GameAction = 28,
        GetRoomInfo = 29, KeepAlive = 30,
        UserAchievement = 40, AddFriend = 41, GetFriends = 42, SendMessage = 43, GetMessages = 44,
        ChangePassword = 46, UpdateUserInfo = 47, ChangeOwner = 48, ReadMessage = 49, DeleteMessages = 50,
        SystemMessage = 53, SmsConfig = 54, CardTopup = 55, KoinExchange = 56, TopGold = 62, UserStat = 65,
        DailyMission = 66, ClaimDailyQuest = 67, ClaimAchievement = 68, MessageCount = 69, CurrentDailyLogin = 70,
        PromotionConfig = 71, Feedback = 72, IapTopup = 80, DeleteFriend = 83, TopLevel = 84, ConvertGoldToCoin = 86,
        CashOut = 87, TopLevelByGame = 89, CashoutHistory = 91, ListReward = 92, ListGame = 93, SubGame = 94,
        UnsubGame = 95, TransferGold = 101, GiftCode = 103,
        Chat = 20, InviteToPlay = 21;
    // JOIN_ROOM (22) carries three requests: joinRoomRequest {bet, type} (quick join), joinRoomInviteToPlay
    // {roomId} and createTable {bet, type, emptyRoom, maxPlayer}; all are answered as 22.
    // Minigames go under their MINIGAME_ID (96, 97, 98) with the MINIGAME code in "type".
}

public partial class Server
{
    // ---------------------------------------------------------------- state (lock Gate around all of it)
    public readonly object Gate = new object();
    public readonly Data Data;
    public readonly Random Rng = new Random();
    public readonly Dictionary<int, Action<Client, JsonElement>> Handlers = new();
    /// <summary>Request types that need no session (login itself).</summary>
    public readonly HashSet<int> NoSession = new() { Req.Login };
    public readonly Dictionary<int, User> Users = new();
    public readonly Dictionary<int, Session> Sessions = new();
    public readonly List<Client> Clients = new();
    public readonly IDictionary<string, string> Settings;
    /// <summary>Everything the server did that a real one would send elsewhere (SMS, feedback...), for tests.</summary>
    public readonly List<string> Log = new();
    public bool Verbose;

    public int TcpPort { get; private set; }
    public int HttpPort { get; private set; }
    public string DataFile { get; }

    TcpListener listener;
    Thread acceptThread, tickThread;
    volatile bool running;
    readonly List<Timer> timers = new();
    readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

    /// <summary>Seconds since start (the clock of timers and rooms).</summary>
    public double Now => clock.Elapsed.TotalSeconds;

    public Server(string dataFile, IDictionary<string, string> settings = null)
    {
        DataFile = dataFile;
        Settings = settings ?? new Dictionary<string, string>();
        Verbose = Setting("GS_VERBOSE", 0) != 0;
        Data = Data.Load(dataFile);
        SeedUsers();
        foreach (var m in typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                     .Where(m => m.GetCustomAttribute<SetupAttribute>() != null && m.GetParameters().Length == 0)
                     .OrderBy(m => m.GetCustomAttribute<SetupAttribute>().Order).ThenBy(m => m.Name))
            m.Invoke(this, null);
    }

    /// <summary>Starts a server (TCP game port, HTTP port; 0 = a free port) and returns it; Stop() ends it.</summary>
    public static Server Start(int tcpPort, int httpPort, string dataFile, IDictionary<string, string> settings = null)
    {
        var s = new Server(dataFile, settings);
        s.Run(tcpPort, httpPort);
        return s;
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    /// <summary>A setting: from the settings given to Start, else the environment, else the default.</summary>
    public double Setting(string name, double def)
    {
        string v = null;
        if (Settings != null && Settings.TryGetValue(name, out var s)) v = s;
        else v = Environment.GetEnvironmentVariable(name);
        return double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : def;
    }

    public void Run(int tcpPort, int httpPort)
    {
        running = true;
        listener = new TcpListener(IPAddress.Loopback, tcpPort);
        listener.Start();
        TcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        HttpPort = httpPort == 0 ? FreePort() : httpPort;
        StartHttp(HttpPort);
        acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "gs-accept" };
        acceptThread.Start();
        tickThread = new Thread(TickLoop) { IsBackground = true, Name = "gs-tick" };
        tickThread.Start();
        Trace($"game server on 127.0.0.1:{TcpPort}, http on 127.0.0.1:{HttpPort}, data {DataFile}");
    }

    public void Stop()
    {
        running = false;
        try { listener?.Stop(); } catch { }
        StopHttp();
        Client[] all;
        lock (Gate) all = Clients.ToArray();
        foreach (var c in all) c.Close();
        tickThread?.Join(1000);
    }

    public static void Main(string[] args)
    {
        int port = int.TryParse(Environment.GetEnvironmentVariable("GAME_PORT"), out var p) ? p : 8888;
        int http = int.TryParse(Environment.GetEnvironmentVariable("HTTP_PORT"), out var h) ? h : 8081;
        string data = Environment.GetEnvironmentVariable("GAME_DATA");
        if (string.IsNullOrEmpty(data)) data = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data.json");
        var s = Start(port, http, data);
        s.Verbose = true;
        Console.WriteLine($"Game server stand-in: tcp 127.0.0.1:{s.TcpPort}, http http://127.0.0.1:{s.HttpPort}/api/game/ (Ctrl+C stops)");
        var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => done.Set();
        done.Wait();
        s.Stop();
    }

    public void Trace(string line)
    {
        lock (Log) Log.Add(line);
        if (Verbose) Console.WriteLine("[gs] " + line);
    }

    // ---------------------------------------------------------------- connections and framing
    void AcceptLoop()
    {
        while (running)
        {
            TcpClient tc;
            try { tc = listener.AcceptTcpClient(); }
            catch { break; }
            var c = new Client(this, tc);
            lock (Gate) Clients.Add(c);
            new Thread(() => ReadLoop(c)) { IsBackground = true, Name = "gs-client" }.Start();
        }
    }

    void ReadLoop(Client c)
    {
        var header = new byte[16];
        try
        {
            while (running)
            {
                if (!ReadExactly(c.Stream, header, 16)) break;
                int type = header[1];
                int session = BE32(header, 2);
                int payloadType = header[11];
                int len = BE32(header, 12);
                if (len < 0 || len > 16 * 1024 * 1024) break;
                var payload = new byte[len];
                if (!ReadExactly(c.Stream, payload, len)) break;
                if (header[0] != 0) continue; // only requests come from a client
                JsonElement req = DecodeRequest(payload, payloadType);
                Dispatch(c, type, session, req);
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        catch (SocketException) { }
        finally { Disconnected(c); }
    }

    static bool ReadExactly(Stream s, byte[] buf, int n)
    {
        int got = 0;
        while (got < n)
        {
            int r = s.Read(buf, got, n - got);
            if (r <= 0) return false;
            got += r;
        }
        return true;
    }

    static int BE32(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
    static void PutBE32(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

    static readonly JsonElement EmptyJson = JsonDocument.Parse("{}").RootElement.Clone();

    /// <summary>The payload is one MessagePack string holding JSON text (payload type 3); JSON text (2) is taken too.</summary>
    public static JsonElement DecodeRequest(byte[] payload, int payloadType)
    {
        try
        {
            string json;
            if (payloadType == 3)
            {
                var o = Unpacking.UnpackObject(new MemoryStream(payload));
                json = o.IsRaw ? o.AsString() : o.ToString();
            }
            else json = Encoding.UTF8.GetString(payload);
            if (string.IsNullOrWhiteSpace(json)) return EmptyJson;
            var root = JsonDocument.Parse(json).RootElement;
            return root.ValueKind == JsonValueKind.Object ? root.Clone() : EmptyJson;
        }
        catch { return EmptyJson; }
    }

    void Dispatch(Client c, int type, int sessionId, JsonElement req)
    {
        lock (Gate)
        {
            if (Verbose) Trace($"<- {type} s{sessionId} {req.GetRawText()}");
            if (type == Req.KeepAlive)
            {
                if (sessionId == 0) { Reply(c, type, RC.OK, null); return; }
                if (!Sessions.TryGetValue(sessionId, out var ks)) { Reply(c, type, RC.INVALID_SESSION, null); return; }
                Bind(c, ks);
                Reply(c, type, RC.OK, null);
                return;
            }
            if (!NoSession.Contains(type))
            {
                if (!Sessions.TryGetValue(sessionId, out var s)) { Reply(c, type, RC.INVALID_SESSION, null); return; }
                if (c.Session != s) Bind(c, s);
            }
            if (!Handlers.TryGetValue(type, out var h))
            {
                Trace($"no handler for request {type}: {req.GetRawText()}");
                Reply(c, type, RC.BAD_REQUEST, null);
                return;
            }
            try { h(c, req); }
            catch (Exception e)
            {
                Trace($"request {type} failed: {e}");
                Reply(c, type, RC.BAD_REQUEST, null);
            }
        }
    }

    /// <summary>Ties a session to a connection (login, or a keep-alive after the client reconnected).</summary>
    public void Bind(Client c, Session s)
    {
        if (s.Conn != null && s.Conn != c && s.Conn.Session == s) s.Conn.Session = null;
        s.Conn = c;
        s.LostAt = -1;
        c.Session = s;
    }

    void Disconnected(Client c)
    {
        c.Close();
        lock (Gate)
        {
            Clients.Remove(c);
            var s = c.Session;
            if (s == null || s.Conn != c) return;
            s.Conn = null;
            s.LostAt = Now;
            // a lost connection keeps its session for a while (the client recovers with a keep-alive)
            double grace = Setting("SESSION_GRACE_SECONDS", 45);
            After(grace, () =>
            {
                if (s.Conn == null && Sessions.ContainsKey(s.Id) && s.LostAt >= 0 && Now - s.LostAt >= grace - 0.01)
                    EndSession(s);
            });
        }
    }

    /// <summary>Ends a session: the user leaves its room and lobby.</summary>
    public void EndSession(Session s)
    {
        Sessions.Remove(s.Id);
        var u = s.User;
        if (u.Session == s)
        {
            if (u.Room != null) LeaveRoom(u);
            u.LobbyId = 0;
            u.Subscribed = false;
            u.Session = null;
        }
        if (s.Conn != null && s.Conn.Session == s) s.Conn.Session = null;
        s.Conn = null;
    }

    // ---------------------------------------------------------------- replies and notifications
    /// <summary>Response frame: [0]=1, [1] type, [2] result code, [3] 0, [4] payload type 3, [5..8] length, MessagePack map.</summary>
    public void Reply(Client c, int type, int rc, object body)
    {
        if (c == null) return;
        var payload = Mp.Pack(body ?? new Dictionary<string, object>());
        var f = new byte[9 + payload.Length];
        f[0] = 1; f[1] = (byte)type; f[2] = (byte)rc; f[3] = 0; f[4] = 3;
        PutBE32(f, 5, payload.Length);
        Buffer.BlockCopy(payload, 0, f, 9, payload.Length);
        if (Verbose) Trace($"-> {type} rc{rc} {Mp.Text(payload)}");
        c.Send(f);
    }

    /// <summary>Notify frame: [0]=2, [1] notify type, [2] payload type 3, [3] 0, [4..7] length, MessagePack map.</summary>
    public void Notify(Client c, int notifyType, object body)
    {
        if (c == null) return;
        var payload = Mp.Pack(body ?? new Dictionary<string, object>());
        var f = new byte[8 + payload.Length];
        f[0] = 2; f[1] = (byte)notifyType; f[2] = 3; f[3] = 0;
        PutBE32(f, 4, payload.Length);
        Buffer.BlockCopy(payload, 0, f, 8, payload.Length);
        if (Verbose) Trace($"=> {notifyType} {Mp.Text(payload)}");
        c.Send(f);
    }

    public void Notify(User u, int notifyType, object body) => Notify(u?.Session?.Conn, notifyType, body);

    /// <summary>Sends a notification to every player of a room (but one, if given).</summary>
    public void Broadcast(Room r, int notifyType, object body, User except = null)
    {
        foreach (var u in r.Players.ToArray())
            if (u != except) Notify(u, notifyType, body);
    }

    // ---------------------------------------------------------------- timers and the tick thread
    public sealed class Timer
    {
        public double Due; public Action Act; public bool Cancelled;
        public void Cancel() => Cancelled = true;
    }

    /// <summary>Runs act (under the state lock) after the given seconds.</summary>
    public Timer After(double seconds, Action act)
    {
        var t = new Timer { Due = Now + seconds, Act = act };
        lock (Gate) timers.Add(t);
        return t;
    }

    void TickLoop()
    {
        int ms = (int)Setting("TICK_MS", 20);
        while (running)
        {
            Thread.Sleep(ms);
            lock (Gate)
            {
                double now = Now;
                var due = timers.Where(t => t.Due <= now || t.Cancelled).ToList();
                foreach (var t in due) timers.Remove(t);
                foreach (var t in due.Where(t => !t.Cancelled).OrderBy(t => t.Due))
                {
                    try { t.Act(); } catch (Exception e) { Trace("timer failed: " + e); }
                }
                foreach (var r in Rooms.Values.ToList())
                {
                    try { r.Tick(now); } catch (Exception e) { Trace($"room {r.Id} tick failed: {e}"); }
                }
            }
        }
    }
}

/// <summary>One TCP connection of a client.</summary>
public class Client
{
    public readonly Server Server;
    public readonly TcpClient Tcp;
    public readonly NetworkStream Stream;
    public readonly string Address;
    /// <summary>The session this connection carries (null before login).</summary>
    public Session Session;
    public User User => Session?.User;
    readonly object sendLock = new object();
    bool closed;

    public Client(Server s, TcpClient tc)
    {
        Server = s;
        Tcp = tc;
        Tcp.NoDelay = true;
        Stream = tc.GetStream();
        Stream.WriteTimeout = 5000;
        Address = (tc.Client.RemoteEndPoint as IPEndPoint)?.Address.ToString() ?? "";
    }

    public void Send(byte[] frame)
    {
        lock (sendLock)
        {
            if (closed) return;
            try { Stream.Write(frame, 0, frame.Length); }
            catch { Close(); }
        }
    }

    public void Close()
    {
        lock (sendLock)
        {
            if (closed) return;
            closed = true;
        }
        try { Tcp.Close(); } catch { }
    }
}

/// <summary>A logged-in session (its id is the client's WarpConfig.session_id).</summary>
public class Session
{
    public int Id;
    public User User;
    public Client Conn;
    public double LostAt = -1;
}

/// <summary>object → MessagePack: maps with string keys (dictionaries, anonymous or plain objects), arrays,
/// numbers, strings, booleans, JsonElement.</summary>
public static class Mp
{
    public static byte[] Pack(object o)
    {
        var ms = new MemoryStream();
        Packer.Create(ms).Pack(From(o));
        return ms.ToArray();
    }

    /// <summary>What the client makes of a payload: MessagePackObject.ToString() (JSON text).</summary>
    public static string Text(byte[] payload) => Unpacking.UnpackObject(new MemoryStream(payload)).ToString();

    public static MessagePackObject From(object o)
    {
        switch (o)
        {
            case null: return MessagePackObject.Nil;
            case MessagePackObject m: return m;
            case string s: return new MessagePackObject(Clean(s));
            case bool b: return new MessagePackObject(b);
            case int i: return new MessagePackObject(i);
            case long l: return new MessagePackObject(l);
            case short sh: return new MessagePackObject((int)sh);
            case byte by: return new MessagePackObject((int)by);
            case uint ui: return new MessagePackObject((long)ui);
            case double d: return d == Math.Floor(d) && Math.Abs(d) < 1e15 ? new MessagePackObject((long)d) : new MessagePackObject(d);
            case float f: return From((double)f);
            case decimal m: return From((double)m);
            case Enum e: return new MessagePackObject(Convert.ToInt64(e));
            case JsonElement j: return FromJson(j);
            case System.Collections.IDictionary d:
                {
                    var map = new MessagePackObjectDictionary();
                    foreach (System.Collections.DictionaryEntry kv in d) map[new MessagePackObject(kv.Key.ToString())] = From(kv.Value);
                    return new MessagePackObject(map);
                }
            case System.Collections.IEnumerable seq:
                {
                    var list = new List<MessagePackObject>();
                    foreach (var x in seq) list.Add(From(x));
                    return new MessagePackObject(list);
                }
        }
        var t = o.GetType();
        var obj = new MessagePackObjectDictionary();
        foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            if (p.GetIndexParameters().Length == 0) obj[new MessagePackObject(p.Name)] = From(p.GetValue(o));
        foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
            obj[new MessagePackObject(f.Name)] = From(f.GetValue(o));
        return new MessagePackObject(obj);
    }

    static MessagePackObject FromJson(JsonElement j)
    {
        switch (j.ValueKind)
        {
            case JsonValueKind.Object:
                var map = new MessagePackObjectDictionary();
                foreach (var p in j.EnumerateObject()) if (!p.Name.StartsWith("_")) map[new MessagePackObject(p.Name)] = FromJson(p.Value);
                return new MessagePackObject(map);
            case JsonValueKind.Array: return new MessagePackObject(j.EnumerateArray().Select(FromJson).ToList());
            case JsonValueKind.String: return new MessagePackObject(Clean(j.GetString()));
            case JsonValueKind.Number: return j.TryGetInt64(out var l) ? new MessagePackObject(l) : new MessagePackObject(j.GetDouble());
            case JsonValueKind.True: return new MessagePackObject(true);
            case JsonValueKind.False: return new MessagePackObject(false);
            default: return MessagePackObject.Nil;
        }
    }

    // MessagePackObject.ToString() writes control characters other than \n \r \t \b \f as a broken "\uX"
    static string Clean(string s)
    {
        if (s == null) return "";
        bool bad = false;
        foreach (var ch in s) if (ch < 0x20 && ch != '\n' && ch != '\r' && ch != '\t') { bad = true; break; }
        if (!bad) return s;
        var sb = new StringBuilder(s.Length);
        foreach (var ch in s) sb.Append(ch < 0x20 && ch != '\n' && ch != '\r' && ch != '\t' ? ' ' : ch);
        return sb.ToString();
    }
}

/// <summary>Reading request fields leniently (the JSON comes from JsonUtility.ToJson of the request class).</summary>
public static class J
{
    public static bool Has(this JsonElement e, string name) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out _);

    public static string Str(this JsonElement e, params string[] names)
    {
        if (e.ValueKind != JsonValueKind.Object) return null;
        foreach (var n in names)
            if (e.TryGetProperty(n, out var v))
                return v.ValueKind switch
                {
                    JsonValueKind.String => v.GetString(),
                    JsonValueKind.Null => null,
                    JsonValueKind.Undefined => null,
                    _ => v.GetRawText(),
                };
        return null;
    }

    public static long Long(this JsonElement e, string name, long def = 0)
    {
        if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(name, out var v)) return def;
        if (v.ValueKind == JsonValueKind.Number) return v.TryGetInt64(out var l) ? l : (long)v.GetDouble();
        if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d)) return (long)d;
        if (v.ValueKind == JsonValueKind.True) return 1;
        return def;
    }

    public static int Int(this JsonElement e, string name, int def = 0) => (int)Long(e, name, def);

    public static double Double(this JsonElement e, string name, double def = 0)
    {
        if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(name, out var v)) return def;
        if (v.ValueKind == JsonValueKind.Number) return v.GetDouble();
        if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d)) return d;
        return def;
    }

    public static JsonElement Obj(this JsonElement e, string name) =>
        e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) ? v : default;
}
