// Lobby jobs (List_game_Portable and topUser): entering the lobby, table lists, create / join / quick join,
// back and sign-out, lobby chat, invitations, top users, settings and fanpage. Each test drives the host's
// scenes with the player's commands against the in-process server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// Both test classes are in the xUnit collection "game", so their tests run one at a time. They
/// share static state such as Host.Player, Global._G, PlayerPrefs, Application.version and the
/// HttpURL and WarpConfig fields.
/// </summary>
[Collection("game")]
public class LobbyTests
{
    /// <summary>
    /// Path prefixes for the lobby tab buttons, the table list and the create-table popup. Tests
    /// append child names to them for Click and Find.
    /// </summary>
    const string Tabs = "Canvas/roomGroup/roomGroupIn/";
    const string Rooms = Tabs + "listRoomGroup/";
    const string Create = "Canvas/createTablePopup/";

    // Logs in from Main_2 and waits for the lobby list.
    // returning: a phone that has played before (PlayerPrefs timeLogin 2: top-up and cash-out open).
    static TestGame LogIn(string user = "lan123", string password = "lan123", bool returning = false, Action<GameServer.Server> before = null)
    {
        // A returning phone gets a data directory seeded with the PlayerPrefs JSON that sets int
        // timeLogin to 2. Any other phone gets NewDataDir(null).
        var g = new TestGame(null, TestGame.NewDataDir(returning ? "{\"int\":{\"timeLogin\":2}}" : null)).Start();
        // The hotline text means the login panel is up, so `before` edits the server before the
        // player logs in.
        g.WaitFor("Hotline: ");
        // Gate is held while `before` changes server state. It is the same lock the tests take
        // around every server read or write.
        if (before != null) lock (g.Server.Gate) before(g.Server);
        g.LogIn(user, password);
        g.WaitFor("<icon_lobby_7>");
        return g;
    }

    // The path of the first object whose `show` line holds the text.
    static string PathOf(string screen, string text)
    {
        // The stack holds the object names on the path to the current line, one entry per depth.
        var stack = new List<string>();
        foreach (var line in screen.Split('\n'))
        {
            // Two spaces of indent make one level. For example, "Canvas" at indent 0, then "
            // roomGroup" at 2, then "    txtBet \"500\"" at 4 gives Canvas/roomGroup/txtBet.
            int indent = line.Length - line.TrimStart(' ').Length, depth = indent / 2;
            var rest = line.Trim();
            if (rest.Length == 0) continue;
            // The name is the first word of the line. A line with no space is all name.
            int end = rest.IndexOfAny(new[] { ' ' });
            var name = end < 0 ? rest : rest.Substring(0, end);
            // Entries at this depth and below are dropped, so a sibling replaces the previous
            // sibling before it is pushed.
            if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
            stack.Add(name);
            // The raw line is searched, so the text may match the name or the value. The first
            // match in screen order wins.
            if (line.Contains(text)) return string.Join("/", stack);
        }
        // Assert.Fail throws. The return after it only satisfies the compiler.
        Assert.Fail("'" + text + "' not on screen:\n" + screen);
        return null;
    }

    /// <summary>
    /// Parent drops the last path segment, for example to click a table row found by its txtBet
    /// child. A path with no '/' throws ArgumentOutOfRangeException.
    /// </summary>
    static string Parent(string path) => path.Substring(0, path.LastIndexOf('/'));

    // Opens a card-game lobby (by its icon) and waits for its table list.
    static string OpenLobby(TestGame g, int lobbyId, string title)
    {
        g.OpenLobbyCell(lobbyId);
        // The screen dump is returned once the lobby title shows as gameName.
        return g.WaitFor("gameName \"" + title + "\"");
    }

    // A table of other players (seated server-side) in a lobby.
    static void Table(TestGame g, int lobbyId, int bet, int chipType, int max, bool started, params int[] userIds)
    {
        var s = g.Server;
        lock (s.Gate)
        {
            // The first user id owns the room, so at least one id is required. An empty list
            // throws IndexOutOfRangeException.
            var r = s.CreateRoom(s.Data.Lobby(lobbyId), bet, chipType, s.Users[userIds[0]], max);
            r.Started = started;
            // Every listed user, the owner included, is added to Players and gets Room set to this
            // room.
            foreach (var u in userIds.Select(id => s.Users[id])) { r.Players.Add(u); u.Room = r; }
        }
    }

    // Runs frames until the server's state says so.
    static void Until(TestGame g, Func<GameServer.Server, bool> done)
    {
        // The check runs before the first wait, so a state that is already true returns at once.
        // There are at most 100 checks with 0.1 s of game time between them, about 10 s in all.
        for (int i = 0; i < 100; i++, g.Run("wait 0.1"))
            lock (g.Server.Gate) if (done(g.Server)) return;
        Assert.Fail("the server never got there");
    }

    // Another player on a bare connection: logs in, then sends requests (frames as TemplateWarpClient writes them).
    sealed class Bot : IDisposable
    {
        readonly TcpClient tcp = new TcpClient();
        /// <summary>
        /// The session stays 0 until the server shows this user online. Send stamps every frame
        /// with it.
        /// </summary>
        int session;

        public Bot(TestGame g, int id, string user, string password)
        {
            tcp.Connect("127.0.0.1", g.Server.TcpPort);
            var stream = tcp.GetStream();
            // A background thread reads and discards everything the server sends. It exits when
            // Read returns 0 or throws after Dispose closes the socket.
            new Thread(() => { try { var b = new byte[4096]; while (stream.Read(b, 0, b.Length) > 0) { } } catch { } }) { IsBackground = true }.Start();
            // The login frame goes out with session 0, because the id is only known after the
            // server accepts it.
            Send(GameServer.Req.Login, TestGame.LoginJson(user, password));
            // The server is polled every 50 ms, up to 100 times (about 5 s), until user `id` is
            // Online; then its Session.Id is taken. The assert below fails the test if that never
            // happens.
            for (int i = 0; i < 100 && session == 0; i++, Thread.Sleep(50))
                lock (g.Server.Gate) session = g.Server.Users[id].Online ? g.Server.Users[id].Session.Id : 0;
            Assert.NotEqual(0, session);
        }

        public void Send(int type, string json) => TestGame.Send(tcp, type, session, json);

        public void Dispose() => tcp.Close();
    }

    [Fact]
    public void EnterLobbyShowsUserGamesBadgesAndSystemMessages()
    {
        // The message is queued for user 100002 before login, so the lobby must show the
        // messageCount badge.
        using var g = LogIn(before: s => s.AddMessage(s.Users[100002], new GameServer.Msg { Title = "Chào", Content = "Chào Lan" }));
        var screen = g.WaitFor("flash_annouce");
        Assert.Contains("displayName \"Lan Xinh\"", screen);
        Assert.Contains("userId \"ID: 100002\"", screen);
        Assert.Contains("gold \"250.000\"", screen);
        Assert.Contains("<icon_lobby_11>", screen);
        Assert.Contains("<icon_lobby_18>", screen);
        // The newline and eight spaces pin count "4" as the direct child of achiCount.
        Assert.Contains("achiCount <badge>\n        count \"4\"", screen);
        Assert.Contains("messageCount <badge>", screen);
        Assert.DoesNotContain("dailyCount", screen);
        Assert.Contains("Chúc bạn chơi game vui vẻ", screen);
        Assert.NotNull(Global._G.consecutive_days_login);
        g.Click("Canvas/flash_annouce/ButtonClose");
        screen = g.WaitFor("text(Clone) \"");
        // The first row of the headline ticker must start with one of these three openings.
        Assert.Matches("headline\\s+headline\\s+text\\(Clone\\) \"(Chào mừng bạn|Đăng nhập mỗi|Slot đang)", screen);
        // Signed in again with a newest headline of four letters: each line still scrolls for its own length / 5 s.
        g.Click("Canvas/hudGroup/btnBack");
        g.WaitFor("Bạn muốn đăng xuất?");
        // Btn_2 on the confirm popup signs out and returns to the login scene.
        g.Click("UIHelper/currentCanvas/PopupMessage(Clone)/Btn_2");
        // The type-3 message is added while signed out, so the next login's headlines include its
        // four-letter content "Vui!".
        lock (g.Server.Gate) g.Server.Data.system_messages.Add(new GameServer.SystemMessageDef { id = 7, type = 3, title = "Tin nhanh", content = "Vui!", createdDate = "2024-02-01" });
        g.LogIn();
        // Find turns the dumped path of the first headline row back into a live object. At 0.3 s
        // it must still be active, well under even the 0.8 s (4 / 5) of a four-letter line.
        var line = Host.Player.Find(PathOf(g.WaitFor("text(Clone) \""), "text(Clone) \""));
        g.Run("wait 0.3");
        Assert.True(line.activeInHierarchy);
    }

    [Fact]
    public void PickLobbyListsTablesTabsAndSorting()
    {
        using var g = LogIn();
        // The first two tables have chipType 1 and are listed under btnGoldNew. The 1000 table has
        // chipType 0 and is listed under btnChipNew. The 500 table has 4 seats and two waiting
        // players; the 2000 table has 2 seats, one player and has started.
        Table(g, 11, 500, 1, 4, false, 100003, 100001);
        Table(g, 11, 2000, 1, 2, true, 100005);
        Table(g, 11, 1000, 0, 4, false, 100004);
        OpenLobby(g, 11, "BA CÂY");
        var screen = g.WaitFor("txtBet \"500\"");
        // Opening the lobby sets the user's GameId 1 and LobbyId 11 on the server and subscribes
        // them to its table list.
        lock (g.Server.Gate) Assert.Equal((1, 11, true), (g.Server.Users[100002].GameId, g.Server.Users[100002].LobbyId, g.Server.Users[100002].Subscribed));
        Assert.Contains("txtBetMin \"20.000\"", screen);
        Assert.Contains("txtStatus \"Đang chơi\"", screen);
        Assert.Contains("txtStatus \"Đang chờ\"", screen);
        Assert.DoesNotContain("txtBet \"1.000\"", screen);
        g.Click(Tabs + "btnChipNew");
        screen = g.WaitFor("txtBet \"1.000\"");
        Assert.DoesNotContain("txtBet \"500\"", screen);
        g.Click(Tabs + "btnGoldNew");
        g.WaitFor("txtBet \"500\"");
        // For each sort header, the second click reverses the order given by the first.
        g.Click(Rooms + "arrangementValue");
        Assert.True(Order(g.Show(), "txtBet \"2.000\"", "txtBet \"500\""));
        g.Click(Rooms + "arrangementValue");
        Assert.True(Order(g.Show(), "txtBet \"500\"", "txtBet \"2.000\""));
        g.Click(Rooms + "arrangementStatus");
        Assert.True(Order(g.Show(), "txtBet \"2.000\"", "txtBet \"500\""));
        g.Click(Rooms + "arrangementStatus");
        Assert.True(Order(g.Show(), "txtBet \"500\"", "txtBet \"2.000\""));
        g.Click(Rooms + "arrangementNumPlayer");
        Assert.True(Order(g.Show(), "txtBet \"500\"", "txtBet \"2.000\""));
        g.Click(Rooms + "arrangementNumPlayer");
        Assert.True(Order(g.Show(), "txtBet \"2.000\"", "txtBet \"500\""));
        // The 500 row must show its four seats and the two seated players.
        var row = Row(g.Show(), "500");
        Assert.Equal((4, 2), (Count(row, "<seat>"), Count(row, "<player>")));
        // A list asked for 5 s after the last one, its answer slow: the older 15 s timer leaves its loading mark be.
        g.Click(Tabs + "btnGoldNew");
        g.Run("wait 5");
        // Gate stays held across the second request and the 11 s wait. The chip list was asked for
        // at 5 s, and the first request's 15 s timer fires at 15 s. At 16 s the loading mark is
        // still there and no network warning shows.
        lock (g.Server.Gate)
        {
            g.Click(Tabs + "btnChipNew");
            g.Run("wait 11");
            Assert.NotNull(Host.Player.Find(Rooms + "loadingFake", false));
            Assert.DoesNotContain("Kiểm tra đường truyền mạng", g.Show());
        }
    }

    static string Row(string screen, string bet)
    {
        // The row runs from the bet's txtBet to the next tableCell(Clone), or to the end of the
        // dump. A bet that is not on screen makes IndexOf throw.
        int i = screen.IndexOf("txtBet \"" + bet + "\""), j = screen.IndexOf("tableCell(Clone)", i);
        return j < 0 ? screen.Substring(i) : screen.Substring(i, j - i);
    }

    /// <summary>
    /// Occurrences are counted by how much shorter the text gets. Four "&lt;seat&gt;" of 6
    /// characters remove 24, and 24 / 6 = 4. `part` must not be empty.
    /// </summary>
    static int Count(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;

    /// <summary>
    /// Both texts must be present with `first` earlier. A missing `second` gives -1, so the result
    /// is false.
    /// </summary>
    static bool Order(string screen, string first, string second) => screen.IndexOf(first) >= 0 && screen.IndexOf(first) < screen.IndexOf(second);

    [Fact]
    public void CreateTableOpensTheTableSceneAndNeedsAStake()
    {
        using var g = LogIn();
        OpenLobby(g, 11, "BA CÂY");
        g.Click(Rooms + "createTable");
        g.WaitFor("createListValueTable");
        g.Run("wait 0.2");
        g.Click(Create + "createListValueTable");
        // Creating before a stake is picked is refused with this prompt.
        g.WaitFor("Vui lòng chọn mệnh giá bàn chơi!");
        g.Click(Create + "seats2");
        g.Click(Create + "btnChooseValue");
        // The click goes to the parent of the "1.000 Win" label, which is the stake's list row.
        g.Click(Parent(PathOf(g.Show(), "txt \"1.000 Win\"")));
        // A stake or a table type picked closes its own list, so the other button opens its list.
        Assert.Null(Host.Player.Find(Create + "valueGroup", false));
        g.Click(Create + "btnChooseTypeRoom");
        g.Click(Create + "typeRoomGroup/btnSelectType_0");
        Assert.Null(Host.Player.Find(Create + "typeRoomGroup", false));
        g.Click(Create + "btnChooseValue");
        g.Click(Parent(PathOf(g.Show(), "txt \"1.000 Win\"")));
        g.Click(Create + "createListValueTable");
        var screen = g.WaitFor("betValueTxt \"1.000\"");
        Assert.Contains("nameTxt \"Lan Xinh\"", screen);
        lock (g.Server.Gate)
        {
            var room = g.Server.Users[100002].Room;
            // The server room must match the choices: bet 1000, chipType 1, two seats, lobby 11.
            Assert.Equal((1000, 1, 2, 11), (room.Bet, room.ChipType, room.MaxPlayer, room.Lobby.id));
        }
    }

    [Fact]
    public void JoinTableFromListAndQuickJoin()
    {
        using var g = LogIn();
        Table(g, 11, 1000, 1, 4, false, 100003);
        OpenLobby(g, 11, "BA CÂY");
        g.Click(Parent(PathOf(g.WaitFor("txtBet \"1.000\""), "txtBet \"1.000\"")));
        g.WaitFor("nameTxt \"Hùng Cao Thủ\"");
        g.WaitFor("betValueTxt \"1.000\"");
        // BackClick leaves the table and returns to the lobby list.
        g.Click("Canvas/BackClick");
        g.WaitFor("txtBet \"1.000\"");
        // Hùng's table is the only one, so quick play must seat Lan there.
        g.Click(Rooms + "quickPlay");
        g.WaitFor("nameTxt \"Hùng Cao Thủ\"");
        lock (g.Server.Gate) Assert.Equal(g.Server.Users[100003].Room, g.Server.Users[100002].Room);
    }

    [Fact]
    public void TooLittleMoneyToJoinShowsCode15Toast()
    {
        using var g = LogIn();
        Table(g, 11, 1000, 1, 4, false, 100003);
        // With only 5000 gold the 1000 table is refused, and the server leaves Lan without a room.
        lock (g.Server.Gate) g.Server.Users[100002].Gold = 5000;
        OpenLobby(g, 11, "BA CÂY");
        g.Click(Parent(PathOf(g.WaitFor("txtBet \"1.000\""), "txtBet \"1.000\"")));
        g.WaitFor("Tiền của bạn không đủ để tham gia bàn chơi này !!!");
        lock (g.Server.Gate) Assert.Null(g.Server.Users[100002].Room);
    }

    [Fact]
    public void BackLeavesTheLobbyThenSignsOut()
    {
        using var g = LogIn();
        OpenLobby(g, 11, "BA CÂY");
        g.Click("Canvas/hudGroup/btnBack");
        g.WaitFor("<icon_lobby_7>");
        // The first back leaves the lobby. The server must clear LobbyId and the subscription
        // before the second back asks to sign out.
        Until(g, s => s.Users[100002].LobbyId == 0 && !s.Users[100002].Subscribed);
        g.Click("Canvas/hudGroup/btnBack");
        g.WaitFor("Bạn muốn đăng xuất?");
        g.Click("UIHelper/currentCanvas/PopupMessage(Clone)/Btn_2");
        g.WaitFor("btn_login");
        Assert.Equal("Main_2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Confirming sign-out returns to Main_2 and the server marks Lan offline.
        Until(g, s => !s.Users[100002].Online);
    }

    [Fact]
    public void LobbyChatLineComesBackAsARow()
    {
        using var g = LogIn();
        g.Click("Canvas/chatViewHelper/Show");
        g.Type("Canvas/chatViewHelper/chatListView/inputField", "Chào cả nhà");
        g.Click("Canvas/chatViewHelper/chatListView/sendchatButton");
        var screen = g.WaitFor("ChatTxt \"Chào cả nhà\"");
        Assert.Contains("NameTxt \"Lan Xinh\"", screen);
        // After sending, the input field must be cleared.
        Assert.Contains("inputField [input \"\"]", screen);
    }

    [Fact]
    public void InvitePlayerFromTable()
    {
        using var g = LogIn();
        using var hung = new Bot(g, 100003, "hung88", "hung88");
        // The bot sends a raw JoinLobby request, so Hùng appears in lobby 11 without a client.
        hung.Send(GameServer.Req.JoinLobby, "{\"lobbyId\":11}"); // Hùng waits in the Ba Cay lobby
        OpenLobby(g, 11, "BA CÂY");
        g.Click(Rooms + "quickPlay");
        g.WaitFor("btnInvite");
        g.Click("Canvas/btnInvite");
        var row = Parent(PathOf(g.WaitFor("\"Hùng Cao Thủ\""), "\"Hùng Cao Thủ\""));
        g.Click(row);
        g.WaitFor("Mời chơi thành công");
        // The server log has its own lock. The predicate takes it inside Gate, which Until already
        // holds.
        Until(g, s => { lock (s.Log) return s.Log.Any(l => l.StartsWith("user 100002 invited 100003 to room")); });
    }

    const string Invite = "inviteMessage(Clone)/";

    // Hùng, at a Ba Cay table, invites Lan, who waits in the Ba Cay lobby.
    static void InviteLan(Bot bot, TestGame g, int bet)
    {
        // Lan opens the lobby first, then Hùng is seated at a new table, and only then is the
        // invitation sent.
        OpenLobby(g, 11, "BA CÂY");
        Table(g, 11, bet, 1, 4, false, 100003);
        bot.Send(GameServer.Req.InviteToPlay, "{\"friendId\":100002}");
    }

    [Fact]
    public void InvitationPopupAcceptJoinsTheTable()
    {
        using var g = LogIn();
        using var hung = new Bot(g, 100003, "hung88", "hung88");
        InviteLan(hung, g, 1000);
        // The popup shows the bet unformatted, as 1000 Win.
        var screen = g.WaitFor("Mời bạn chơi bàn : 1000 Win");
        Assert.Contains("\"Hùng Cao Thủ\"", screen);
        g.Click(Invite + "invite");
        g.WaitFor("betValueTxt \"1.000\"");
        lock (g.Server.Gate) Assert.Equal(g.Server.Users[100003].Room, g.Server.Users[100002].Room);
    }

    [Fact]
    public void InvitationWithTooLittleMoneyOffersTopUpAndBlockStopsInvitations()
    {
        // A returning phone is needed here because the top-up popup only opens for one.
        using var g = LogIn(returning: true);
        using var hung = new Bot(g, 100003, "hung88", "hung88");
        InviteLan(hung, g, 50000);
        g.WaitFor("Mời bạn chơi bàn : 50000 Win");
        g.Click(Invite + "invite");
        g.WaitFor("Bạn không đủ tiền để tham gia bàn chơi này");
        g.Click(PathOf(g.Show(), "btnOKPopupNotMoney"));
        g.WaitFor("popup_topup(Clone)");
        // A second invitation is sent after the top-up popup. blockInvite and then cancel dismiss
        // it.
        hung.Send(GameServer.Req.InviteToPlay, "{\"friendId\":100002}");
        g.WaitFor("Mời bạn chơi bàn : 50000 Win");
        g.Click(Invite + "blockInvite");
        g.Click(Invite + "cancel");
        g.Run("wait 1.5");
        hung.Send(GameServer.Req.InviteToPlay, "{\"friendId\":100002}");
        // The server must have logged all three invitations from Hùng. After another 1.5 s no
        // popup may show, so the third was blocked on the client.
        Until(g, s => { lock (s.Log) return s.Log.Count(l => l.StartsWith("user 100003 invited 100002")) == 3; });
        g.Run("wait 1.5");
        Assert.DoesNotContain("Mời bạn chơi bàn", g.Show());
    }

    [Fact]
    public void TopUsersTabsRowsAndBack()
    {
        using var g = LogIn();
        lock (g.Server.Gate) g.Server.Users[100002].Stats[7].win = 600;
        g.Click("Canvas/botGroup/btnRanking");
        var screen = g.WaitFor("position <stt_3>");
        Assert.Contains("displayName \"Đại lý Minh\"", screen);
        // Lan's own row must show her gold and rank 4.
        Assert.Matches("myPosition \\[button\\]\\s+displayName \"Lan Xinh\"\\s+gold \"250.000 Win\"\\s+tPosition \"4\"", screen);
        // A list the server refuses frees the tabs; a tab tapped while a list loads is refused, the list shows in its own tab.
        var handlers = g.Server.Handlers;
        var topLevel = handlers[GameServer.Req.TopLevel];
        // Removing the TopLevel handler means the server does not answer tab 1. Putting the
        // handler back after 1 s lets the next tap of tab 1 load.
        lock (g.Server.Gate) handlers.Remove(GameServer.Req.TopLevel);
        g.Click("Canvas/contentTitle/title(Clone)[1]");
        g.Run("wait 1");
        lock (g.Server.Gate) handlers[GameServer.Req.TopLevel] = topLevel;
        g.Click("Canvas/contentTitle/title(Clone)[1]");
        // Tab 2 is tapped while tab 1 loads. The list that appears must carry no "Level " text, so
        // it is tab 1's list, not tab 2's.
        g.Click("Canvas/contentTitle/title(Clone)[2]");
        Assert.DoesNotContain("Level ", g.WaitFor("nameTxt \"Lan Xinh\"\n      position <stt_3>"));
        g.Click("Canvas/contentTitle/title(Clone)[2]");
        screen = g.WaitFor("achievement_0 [button] <1_4>");
        Assert.Contains("Level 3", screen);
        Assert.Matches("myPosition \\[button\\]\\s+displayName \"Lan Xinh\"(\\s+.*)+\\s+position <stt_2>", screen);
        // Tapping achievement_0 in the row showing <1_4> opens its description.
        g.Click(Parent(PathOf(screen, "<1_4>")) + "/achievement_0");
        g.WaitFor("Cao thủ số trận thắng\\nCấp độ \"Cao thủ\"");
        g.Click("Canvas/contentTopUser/cellTopUser(Clone)");
        // Part limits the check to the popupUserInfo part of the dump, so the name is read from
        // the info popup and not from the list.
        Assert.Contains("nameTxt \"Đại lý Minh\"", TestGame.Part(g.WaitFor("asserts \"50.000.000\""), "popupUserInfo"));
        g.Click("Canvas/btnBack");
        g.WaitFor("<icon_lobby_7>");
    }

    [Fact]
    public void SettingsFeedbackAndFanpage()
    {
        using var g = LogIn();
        g.WaitFor("ButtonClose");
        g.Click("Canvas/flash_annouce/ButtonClose");
        g.Click("Canvas/botGroup/btnSetting");
        Assert.Contains("btnSounds [button]\n      on <on>\n    btnShowMessAgain [button]\n      on <on>", g.Show());
        g.Click("Canvas/settingGroup/btnSounds");
        g.Click("Canvas/settingGroup/btnShowMessAgain");
        Assert.Contains("btnSounds [button]\n      off <off>\n    btnShowMessAgain [button]\n      off <off>", g.Show());
        // Turning both switches off must store 0 for sound and display in playerprefs.json in the
        // game's data directory.
        var prefs = System.IO.File.ReadAllText(System.IO.Path.Combine(g.DataDir, "playerprefs.json"));
        Assert.Matches("\"sound\": 0", prefs);
        Assert.Matches("\"display\": 0", prefs);
        g.Click("Canvas/settingGroup/btnFeedBack");
        g.Type("Canvas/popup_feedback/TextSubmit", "Game hay");
        g.Click("Canvas/popup_feedback/ButtonSubmit");
        // The two-word feedback is refused as too short. The longer text is stored on the server
        // under user 100002.
        g.WaitFor("Vui lòng mô tả chi tiết hơn thông tin");
        g.Type("Canvas/popup_feedback/TextSubmit", "Bàn Ba Cây hay bị chậm khi chia bài");
        g.Click("Canvas/popup_feedback/ButtonSubmit");
        g.WaitFor("Gửi phản hồi thành công!");
        lock (g.Server.Gate) Assert.Contains(g.Server.Feedbacks, f => f.userId == 100002 && f.content == "Bàn Ba Cây hay bị chậm khi chia bài");
        // Run returns the host's output for the click, which must include the OpenURL line.
        Assert.Contains("OpenURL https://www.facebook.com/ExampleFanpage", g.Run("click Canvas/settingGroup/btnFanpage"));
    }
}
