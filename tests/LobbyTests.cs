// Lobby jobs (List_game_Portable and topUser): entering the lobby, table lists, create / join / quick join,
// back and sign-out, lobby chat, invitations, top users, settings and fanpage. Each test drives the host's
// scenes with the player's commands against the in-process server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[Collection("game")]
public class LobbyTests
{
    const string Lobby = "Canvas/lobbyGroup/lobbyContent/";
    const string Rooms = "Canvas/roomGroup/roomGroupIn/listRoomGroup/";
    const string Create = "Canvas/createTablePopup/";

    // Logs in from Main_2 and waits for the lobby list.
    static TestGame LogIn(string user = "lan123", string password = "lan123", Dictionary<string, string> settings = null)
    {
        var g = new TestGame(settings).Start();
        g.WaitFor("Hotline: ");
        g.Type("Canvas/loginGroup/textLoginUsername", user);
        g.Type("Canvas/loginGroup/textLoginPassword", password);
        g.Click("Canvas/loginGroup/btn_login");
        g.WaitFor("<icon_lobby_7>");
        return g;
    }

    // The path of the first object whose `show` line holds the text.
    static string PathOf(string screen, string text)
    {
        var stack = new List<string>();
        foreach (var line in screen.Split('\n'))
        {
            int indent = line.Length - line.TrimStart(' ').Length, depth = indent / 2;
            var rest = line.Trim();
            if (rest.Length == 0) continue;
            int end = rest.IndexOfAny(new[] { ' ' });
            var name = end < 0 ? rest : rest.Substring(0, end);
            if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
            stack.Add(name);
            if (line.Contains(text)) return string.Join("/", stack);
        }
        Assert.Fail("'" + text + "' not on screen:\n" + screen);
        return null;
    }

    static string Parent(string path) => path.Substring(0, path.LastIndexOf('/'));

    // Opens a card-game lobby (by its icon) and waits for its table list.
    static string OpenLobby(TestGame g, int lobbyId, string title)
    {
        g.Click(PathOf(g.Show(), "<icon_lobby_" + lobbyId + ">"));
        return g.WaitFor("gameName \"" + title + "\"");
    }

    // A table of another player (seated server-side) in a lobby.
    static GameServer.Room Table(TestGame g, int userId, int lobbyId, int bet, int chipType = 1, int max = 4, bool started = false)
    {
        var s = g.Server;
        lock (s.Gate)
        {
            var u = s.Users[userId];
            var r = s.CreateRoom(s.Data.Lobby(lobbyId), bet, chipType, u, max);
            r.Players.Add(u);
            r.Started = started;
            u.Room = r;
            return r;
        }
    }

    [Fact]
    public void EnterLobbyShowsUserGamesBadgesAndSystemMessages()
    {
        using var g = LogIn();
        var screen = g.WaitFor("flash_annouce");
        Assert.Contains("displayName \"Lan Xinh\"", screen);
        Assert.Contains("userId \"ID: 100002\"", screen);
        Assert.Contains("gold \"250.000\"", screen);
        Assert.Contains("<icon_lobby_11>", screen);
        Assert.Contains("<icon_lobby_18>", screen);
        Assert.Matches("achiCount\\s+count \"\\d+\"", screen);
        Assert.Contains("Chúc bạn chơi game vui vẻ", screen);
        Assert.NotNull(Global._G.consecutive_days_login);
        g.Click("Canvas/flash_annouce/ButtonClose");
        screen = g.WaitFor("text(Clone) \"");
        Assert.Matches("headline\\s+headline\\s+text\\(Clone\\) \"(Chào mừng bạn|Đăng nhập mỗi|Slot đang)", screen);
    }

    [Fact]
    public void PickLobbyListsTablesTabsAndSorting()
    {
        using var g = LogIn();
        Table(g, 100003, 11, 500, max: 4);
        Table(g, 100005, 11, 2000, max: 2, started: true);
        Table(g, 100004, 11, 1000, chipType: 0);
        OpenLobby(g, 11, "BA CÂY");
        var screen = g.WaitFor("txtBet \"500\"");
        Assert.Contains("txtBetMin \"20.000\"", screen);
        Assert.Contains("txtStatus \"Đang chơi\"", screen);
        Assert.Contains("txtStatus \"Đang chờ\"", screen);
        Assert.DoesNotContain("txtBet \"1.000\"", screen);
        g.Click(Rooms.Replace("listRoomGroup/", "") + "btnChipNew");
        screen = g.WaitFor("txtBet \"1.000\"");
        Assert.DoesNotContain("txtBet \"500\"", screen);
        g.Click(Rooms.Replace("listRoomGroup/", "") + "btnGoldNew");
        g.WaitFor("txtBet \"500\"");
        g.Click(Rooms + "arrangementValue");
        Assert.True(Order(g.Show(), "txtBet \"2.000\"", "txtBet \"500\""));
        g.Click(Rooms + "arrangementValue");
        Assert.True(Order(g.Show(), "txtBet \"500\"", "txtBet \"2.000\""));
    }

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
        g.WaitFor("Vui lòng chọn mệnh giá bàn chơi!");
        g.Click(Create + "seats2");
        g.Click(Create + "btnChooseValue");
        g.Click(Parent(PathOf(g.Show(), "txt \"1.000 Win\"")));
        g.Click(Create + "createListValueTable");
        var screen = g.WaitFor("betValueTxt \"1.000\"");
        Assert.Contains("nameTxt \"Lan Xinh\"", screen);
        lock (g.Server.Gate)
        {
            var room = g.Server.Users[100002].Room;
            Assert.Equal((1000, 1, 2, 11), (room.Bet, room.ChipType, room.MaxPlayer, room.Lobby.id));
        }
    }
}
