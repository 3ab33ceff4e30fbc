// Stand-in for the game's server (stubs/GameServer): users and their accounts. Login (password, device /
// quick play, Facebook), sign-out, user info, stats, avatar, profile, password, top lists, achievements and
// daily missions (progress computed from the games each user played), badge counts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer;

public class User
{
    public int Id;
    public string UserName = "", Password = "", DeviceId, FacebookId = "", DisplayName = "", Avatar = "1";
    public string Mobile = "", Passport = "", Email = "", Address = "";
    public int Gender = 1;
    public long Gold, Koin;
    public bool Locked;
    /// <summary>Gets the daily promotions (the first account registered on its device).</summary>
    public bool PromoEligible = true;
    public DateTime Created = DateTime.Now;

    public HashSet<int> Friends = new();
    public List<Msg> Messages = new();
    /// <summary>Games played, per lobby (zone) id; Today counts today's only (daily missions).</summary>
    public Dictionary<int, Stat> Stats = new();
    public Dictionary<int, Stat> Today = new();
    public DateTime TodayDate = DateTime.Today;
    public HashSet<int> ClaimedAchievements = new();
    public HashSet<int> ClaimedMissions = new();
    public SortedSet<DateTime> LoginDays = new();
    /// <summary>Consecutive-login chests claimed, per month "yyyy-MM": "2","5","10","20","all".</summary>
    public Dictionary<string, HashSet<string>> ClaimedChests = new();
    public List<CashoutRecord> Cashouts = new();
    public HashSet<string> GiftCodes = new();

    // run-time state
    public Session Session;
    public bool Online => Session?.Conn != null;
    public Room Room;
    public int LobbyId, GameId;
    public bool Subscribed;
    /// <summary>Free slot for game rooms to keep per-user state.</summary>
    public Dictionary<string, object> Props = new();

    public long Balance(int chipType) => chipType == 1 ? Gold : Koin;
}

public class Stat
{
    public int win, loss, draw, play, special;
    public long exp, won;
}

public class Msg
{
    public const int USER = 0, REWARD = 1, UNREAD = 0, READ = 1;
    public int Id, Type, Status, SenderId, Value;
    public string SenderName = "", SenderAvatar = "1", Title = "", Content = "";
    public DateTime Created = DateTime.Now;
}

public partial class Server
{
    int nextUserId = 100001;
    int nextMessageId = 1;

    // ---------------------------------------------------------------- users
    void SeedUsers()
    {
        foreach (var s in Data.users)
        {
            var u = new User
            {
                Id = s.id, UserName = s.userName ?? "", Password = s.password ?? "", DisplayName = s.displayName ?? s.userName ?? "",
                Avatar = s.avatar ?? "1", Gender = s.gender == 0 ? 1 : s.gender, Gold = s.gold, Koin = s.koin,
                Mobile = s.mobile ?? "", Passport = s.passport ?? "", Locked = s.locked, DeviceId = s.deviceId, FacebookId = s.faceBookId ?? "",
                Created = DateTime.Now.AddDays(-100),
            };
            foreach (var f in s.friends) u.Friends.Add(f);
            foreach (var d in s.loginDays) if (d != DateTime.Today.Day) u.LoginDays.Add(new DateTime(DateTime.Today.Year, DateTime.Today.Month, d));
            foreach (var kv in s.stats)
                if (int.TryParse(kv.Key, out var zone))
                {
                    var st = new Stat { win = kv.Value.win, loss = kv.Value.loss, draw = kv.Value.draw, special = kv.Value.special };
                    st.play = st.win + st.loss + st.draw;
                    st.exp = ExpOf(st.win, st.loss, st.draw);
                    u.Stats[zone] = st;
                }
            Users[u.Id] = u;
            nextUserId = Math.Max(nextUserId, u.Id + 1);
        }
        foreach (var u in Users.Values) foreach (var f in u.Friends.ToList()) if (Users.TryGetValue(f, out var o)) o.Friends.Add(u.Id);
    }

    /// <summary>Creates an account with the new-user balance and welcome messages.</summary>
    public User CreateUser(string userName, string password, string displayName)
    {
        var nu = Data.new_user;
        var u = new User { Id = nextUserId++, UserName = userName ?? "", Password = password ?? "", Gold = nu.gold, Koin = nu.koin, Avatar = nu.avatar ?? "1" };
        u.DisplayName = string.IsNullOrEmpty(displayName) ? u.UserName : displayName;
        foreach (var m in nu.messages)
            AddMessage(u, new Msg { Type = m.type, Title = m.title ?? "", Content = m.content ?? "", SenderName = m.senderName ?? "", SenderAvatar = m.senderAvatar ?? "1", Value = m.value });
        Users[u.Id] = u;
        Trace($"user {u.Id} '{u.UserName}' created");
        return u;
    }

    public User FindUser(string userName) =>
        Users.Values.FirstOrDefault(u => !string.IsNullOrEmpty(u.UserName) && string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));

    public Msg AddMessage(User u, Msg m)
    {
        m.Id = nextMessageId++;
        u.Messages.Add(m);
        return m;
    }

    /// <summary>A user as the client's UserData (private fields only for the user itself).</summary>
    public Dictionary<string, object> UserData(User u, bool priv = false, Room room = null)
    {
        var d = new Dictionary<string, object>
        {
            ["id"] = u.Id, ["userName"] = u.UserName, ["displayName"] = u.DisplayName, ["gold"] = u.Gold, ["koin"] = u.Koin,
            ["avatar"] = u.Avatar, ["gender"] = u.Gender, ["faceBookId"] = u.FacebookId ?? "", ["online"] = u.Online,
            ["allLevel"] = LevelOf(TotalStat(u).exp), ["owner"] = room != null && room.Owner == u,
        };
        if (priv) { d["mobile"] = u.Mobile; d["passport"] = u.Passport; }
        return d;
    }

    // ---------------------------------------------------------------- levels and stats
    public static long ExpOf(int win, int loss, int draw) => 10L * win + 4L * loss + 5L * draw;
    public static int LevelOf(long exp) => 1 + (int)Math.Floor(Math.Sqrt(exp / 50.0));
    public static long TargetOf(int level) => 50L * level * level;

    public Stat TotalStat(User u)
    {
        var t = new Stat();
        foreach (var s in u.Stats.Values)
        { t.win += s.win; t.loss += s.loss; t.draw += s.draw; t.play += s.play; t.special += s.special; t.exp += s.exp; t.won += s.won; }
        return t;
    }

    /// <summary>For game rooms: a finished game of a user in a lobby (outcome 1 win, -1 loss, 0 draw; won =
    /// money won or lost). Feeds stats, levels, top lists, achievements and daily missions.</summary>
    public void RecordGame(User u, int zoneId, int outcome, long won = 0, bool special = false)
    {
        RollDay(u);
        foreach (var dict in new[] { u.Stats, u.Today })
        {
            if (!dict.TryGetValue(zoneId, out var s)) dict[zoneId] = s = new Stat();
            s.play++;
            if (outcome > 0) s.win++; else if (outcome < 0) s.loss++; else s.draw++;
            if (special) s.special++;
            s.won += won;
            s.exp = ExpOf(s.win, s.loss, s.draw);
        }
    }

    void RollDay(User u)
    {
        if (u.TodayDate == DateTime.Today) return;
        u.TodayDate = DateTime.Today;
        u.Today.Clear();
        u.ClaimedMissions.Clear();
    }

    object StatItem(int zone, Stat s)
    {
        var l = Data.Lobby(zone);
        return new Dictionary<string, object>
        {
            ["zoneId"] = zone, ["zoneDesc"] = l?.desc ?? l?.name ?? zone.ToString(), ["level"] = LevelOf(s.exp),
            ["win"] = s.win, ["loss"] = s.loss, ["archs"] = Archs(s),
        };
    }

    // the three badges of a stat row: wins, games played, the game's special feat (AchievementType codes)
    static List<object> Archs(Stat s) => new()
    {
        new Dictionary<string, object> { ["type"] = 0, ["actual"] = s.win },
        new Dictionary<string, object> { ["type"] = 3, ["actual"] = s.play },
        new Dictionary<string, object> { ["type"] = 10, ["actual"] = s.special },
    };

    // ---------------------------------------------------------------- handlers
    [Setup(0)]
    void SetupUsers()
    {
        Handlers[Req.Login] = OnLogin;
        Handlers[Req.SignOut] = (c, r) => { var s = c.Session; Reply(c, Req.SignOut, RC.OK, null); if (s != null) EndSession(s); };
        Handlers[Req.UserInfo] = OnUserInfo;
        Handlers[Req.UserStat] = (c, r) =>
        {
            int id = r.Int("userId", c.User.Id);
            if (!Users.TryGetValue(id == 0 ? c.User.Id : id, out var u)) { Reply(c, Req.UserStat, RC.USER_NOT_FOUND, null); return; }
            Reply(c, Req.UserStat, RC.OK, new { data = u.Stats.Where(kv => kv.Value.play > 0).OrderBy(kv => kv.Key).Select(kv => StatItem(kv.Key, kv.Value)).ToList() });
        };
        Handlers[Req.UpdateAvatar] = (c, r) =>
        {
            var a = r.Str("avatar");
            if (string.IsNullOrEmpty(a) || (Data.avatars.Count > 0 && !Data.avatars.Contains(a))) { Reply(c, Req.UpdateAvatar, RC.BAD_REQUEST, null); return; }
            c.User.Avatar = a;
            Reply(c, Req.UpdateAvatar, RC.OK, null);
        };
        Handlers[Req.UpdateUserInfo] = OnUpdateUserInfo;
        Handlers[Req.ChangePassword] = OnChangePassword;
        Handlers[Req.TopGold] = (c, r) => ReplyTop(c, Req.TopGold, Users.Values.OrderByDescending(u => u.Gold).ThenBy(u => u.Id).ToList(), null);
        Handlers[Req.TopLevel] = (c, r) => ReplyTop(c, Req.TopLevel,
            Users.Values.OrderByDescending(u => TotalStat(u).exp).ThenByDescending(u => TotalStat(u).win).ThenBy(u => u.Id).ToList(), null);
        Handlers[Req.TopLevelByGame] = (c, r) =>
        {
            int zone = r.Int("zone_id", r.Int("zoneId"));
            Stat Of(User u) => u.Stats.TryGetValue(zone, out var s) ? s : new Stat();
            var list = Users.Values.Where(u => Of(u).play > 0).OrderByDescending(u => Of(u).exp).ThenByDescending(u => Of(u).win).ThenBy(u => u.Id).ToList();
            ReplyTop(c, Req.TopLevelByGame, list, zone);
        };
        Handlers[Req.UserAchievement] = (c, r) => Reply(c, Req.UserAchievement, RC.OK, new { data = AchievementList(c.User, false) });
        Handlers[Req.DailyMission] = (c, r) => Reply(c, Req.DailyMission, RC.OK, new { data = AchievementList(c.User, true) });
        Handlers[Req.ClaimAchievement] = (c, r) => ClaimAchievement(c, Req.ClaimAchievement, r.Int("id"), false);
        Handlers[Req.ClaimDailyQuest] = (c, r) => ClaimAchievement(c, Req.ClaimDailyQuest, r.Int("id"), true);
        Handlers[Req.MessageCount] = (c, r) =>
        {
            var u = c.User;
            Reply(c, Req.MessageCount, RC.OK, new
            {
                countAchi = AchievementList(u, false).Count(a => (int)a["status"] == 1),
                countTask = AchievementList(u, true).Count(a => (int)a["status"] == 1),
                countCons = ClaimableChests(u).Count,
                countMsg = u.Messages.Count(m => m.Status == Msg.UNREAD),
            });
        };
    }

    void OnLogin(Client c, JsonElement r)
    {
        string userName = r.Str("username", "userName"), password = r.Str("password");
        string fbId = r.Str("fbId", "faceBookId"), fbToken = r.Str("fbToken", "accessToken");
        string device = r.Str("deviceId", "device_uuid", "deviceUniqueIdentifier", "deviceid", "device");
        int type = r.Int("loginType", r.Int("type", r.Int("login_type", 0)));
        if (type == 0) type = !string.IsNullOrEmpty(fbId) ? 2 : !string.IsNullOrEmpty(userName) ? 1 : 5;

        User u;
        switch (type)
        {
            case 1:
                u = FindUser(userName);
                if (u == null || string.IsNullOrEmpty(password) || u.Password != password) { Reply(c, Req.Login, RC.AUTH_ERROR, null); return; }
                break;
            case 2:
                if (string.IsNullOrEmpty(fbId) || string.IsNullOrEmpty(fbToken)) { Reply(c, Req.Login, RC.AUTH_ERROR, null); return; }
                u = Users.Values.FirstOrDefault(x => x.FacebookId == fbId);
                if (u == null)
                {
                    u = CreateUser("fb" + fbId, "", "FB " + (fbId.Length > 4 ? fbId[^4..] : fbId));
                    u.FacebookId = fbId;
                }
                break;
            case 5:
                if (string.IsNullOrEmpty(device)) device = "addr:" + c.Address;
                u = Users.Values.FirstOrDefault(x => x.DeviceId == device && string.IsNullOrEmpty(x.Password) && string.IsNullOrEmpty(x.FacebookId));
                if (u == null)
                {
                    u = CreateUser("", "", "");
                    u.UserName = "guest" + u.Id;
                    u.DisplayName = "Khách " + u.Id % 100000;
                    u.DeviceId = device;
                }
                break;
            default:
                Reply(c, Req.Login, RC.BAD_REQUEST, null);
                return;
        }
        if (u.Locked) { Reply(c, Req.Login, RC.LOCKED, null); return; }
        if (u.Session != null && u.Session.Conn != null && u.Session.Conn != c) { Reply(c, Req.Login, RC.LOGGED_IN_ELSEWHERE, null); return; }
        if (u.Session != null) EndSession(u.Session);
        if (c.Session != null && c.Session.User != u) EndSession(c.Session);

        int sid;
        do sid = Rng.Next(1, int.MaxValue); while (Sessions.ContainsKey(sid));
        var s = new Session { Id = sid, User = u };
        Sessions[sid] = s;
        u.Session = s;
        Bind(c, s);
        DailyLoginBonus(u);
        Trace($"login {u.Id} '{u.UserName}' type {type} session {sid}");
        Reply(c, Req.Login, RC.OK, new Dictionary<string, object> { ["sessionid"] = sid, ["desc"] = UserData(u, true) });
    }

    void OnUserInfo(Client c, JsonElement r)
    {
        int id = r.Int("userId", 0);
        if (id == 0) id = c.User.Id;
        if (!Users.TryGetValue(id, out var u)) { Reply(c, Req.UserInfo, RC.USER_NOT_FOUND, null); return; }
        bool self = u == c.User;
        Reply(c, Req.UserInfo, RC.OK, new Dictionary<string, object>
        {
            ["user"] = UserData(u, self, u.Room), ["passport"] = self ? u.Passport : "", ["mobile"] = self ? u.Mobile : "",
            ["isFriend"] = c.User.Friends.Contains(u.Id),
        });
    }

    void OnUpdateUserInfo(Client c, JsonElement r)
    {
        var u = c.User;
        string name = (r.Str("name", "displayName") ?? "").Trim();
        int gender = r.Int("gender", u.Gender);
        if (name.Length < 4 || name.Length > 25 || (gender != 1 && gender != 2)) { Reply(c, Req.UpdateUserInfo, RC.BAD_REQUEST, null); return; }
        string mobile = r.Str("mobile"), passport = r.Str("passport");
        u.DisplayName = name;
        u.Gender = gender;
        if (mobile != null && mobile != "0") u.Mobile = mobile;
        if (passport != null && passport != "0") u.Passport = passport;
        u.Email = r.Str("email") ?? u.Email;
        u.Address = r.Str("address") ?? u.Address;
        Reply(c, Req.UpdateUserInfo, RC.OK, null);
    }

    void OnChangePassword(Client c, JsonElement r)
    {
        var u = c.User;
        string oldP = r.Str("oldPassword") ?? "", newP = r.Str("newPassword") ?? "";
        int rc = string.IsNullOrEmpty(u.Password) || u.Password != oldP ? RC.WRONG_PASSWORD
            : newP.Length < 4 || newP.Length > 12 ? RC.PASSWORD_LENGTH
            : newP == oldP ? RC.SAME_PASSWORD : RC.OK;
        if (rc == RC.OK) u.Password = newP;
        Reply(c, Req.ChangePassword, rc, null);
    }

    void ReplyTop(Client c, int type, List<User> ordered, int? zone)
    {
        int limit = (int)Setting("TOP_LIMIT", 20);
        object Item(User u, int pos)
        {
            Stat s = zone is int z ? (u.Stats.TryGetValue(z, out var zs) ? zs : new Stat()) : TotalStat(u);
            int level = LevelOf(s.exp);
            return new Dictionary<string, object>
            {
                ["id"] = u.Id, ["displayName"] = u.DisplayName, ["avatar"] = u.Avatar, ["faceBookId"] = u.FacebookId ?? "",
                ["gold"] = u.Gold, ["level"] = level, ["exp"] = s.exp, ["target"] = TargetOf(level),
                ["allLevel"] = LevelOf(TotalStat(u).exp), ["position"] = pos, ["archs"] = Archs(s),
            };
        }
        int mine = ordered.IndexOf(c.User);
        Reply(c, type, RC.OK, new Dictionary<string, object>
        {
            ["topUsers"] = ordered.Take(limit).Select((u, i) => Item(u, i + 1)).ToList(),
            ["myPosition"] = Item(c.User, mine < 0 ? ordered.Count + 1 : mine + 1),
        });
    }

    // ---------------------------------------------------------------- achievements and daily missions
    /// <summary>Progress of each achievement (or today's missions): status 0 running, 1 to claim, 2 claimed.</summary>
    public List<Dictionary<string, object>> AchievementList(User u, bool daily)
    {
        RollDay(u);
        var defs = daily ? Data.daily_missions : Data.achievements;
        var claimed = daily ? u.ClaimedMissions : u.ClaimedAchievements;
        var stats = daily ? u.Today : u.Stats;
        var list = new List<Dictionary<string, object>>();
        foreach (var a in defs)
        {
            var s = new Stat();
            foreach (var kv in stats)
                if (a.zoneId == -1 || kv.Key == a.zoneId)
                { s.win += kv.Value.win; s.loss += kv.Value.loss; s.draw += kv.Value.draw; s.play += kv.Value.play; s.special += kv.Value.special; s.won += kv.Value.won; }
            long value = a.kind switch { "win" => s.win, "loss" => s.loss, "draw" => s.draw, "special" => s.special, "won" => Math.Max(0, s.won), _ => s.play };
            int actual = (int)Math.Min(value, a.target);
            int status = claimed.Contains(a.id) ? 2 : actual >= a.target ? 1 : 0;
            list.Add(new Dictionary<string, object>
            {
                ["id"] = a.id, ["zoneId"] = a.zoneId, ["desc"] = a.desc ?? "", ["gold"] = a.gold, ["koin"] = a.koin,
                ["actual"] = actual, ["target"] = a.target, ["status"] = status,
            });
        }
        return list;
    }

    void ClaimAchievement(Client c, int type, int id, bool daily)
    {
        var u = c.User;
        var item = AchievementList(u, daily).FirstOrDefault(a => (int)a["id"] == id);
        if (item == null || (int)item["status"] == 0) { Reply(c, type, RC.CLAIM_FAIL, null); return; }
        if ((int)item["status"] == 2) { Reply(c, type, RC.ALREADY_CLAIMED, null); return; }
        (daily ? u.ClaimedMissions : u.ClaimedAchievements).Add(id);
        int gold = (int)item["gold"], koin = (int)item["koin"];
        ChangeBalance(u, 1, gold);
        ChangeBalance(u, 0, koin);
        Reply(c, type, RC.OK, new { gold, koin });
    }
}
