// The dice tables, Xoc Dia and Bau Cua: entered from their lobbies as a player does, rounds run by the
// server stand-in on short timers.
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Host;
using Xunit;

[Collection("game")]
public class CasinoTests
{
    const int XOCDIA = 19, BAUCUA = 20;
    const string Doors = "Canvas/doors_";

    static TestGame Game(params (string, string)[] settings)
    {
        // The deal and bet phases default to 1 and 30; each given pair is set after these
        // defaults, so the same key overrides them.
        var s = new Dictionary<string, string> { ["CASINO_DEAL_SECONDS"] = "1", ["CASINO_BET_SECONDS"] = "30" };
        foreach (var (k, v) in settings) s[k] = v;
        return new TestGame(s).Start();
    }

    // Logs in as lan123 and taps the lobby's cell of the game: the client joins the shared table.
    static void Enter(TestGame g, int lobbyId, bool login = true)
    {
        // login is false when the test has already logged in and come back to the lobby, as the
        // Bau Cua part of HistoryPopupAndLuckyPot does.
        if (login) g.LogIn();
        g.OpenLobbyCell(lobbyId);
        // The wait ends once the doors' totals and a money line are on screen; it does not wait
        // for any particular round state.
        g.WaitFor("txtAllBet");
        g.WaitFor("moneyTxt");
    }

    // The shared gold table of 1000 of the lobby, made before the player comes when asked.
    static CasinoRoom Table(TestGame g, int lobbyId)
    {
        // The lookup and CreateRoom both run under Gate, so nothing else that holds that lock
        // changes Rooms in between; a room that already exists for the lobby, such as the one the
        // player entered, is returned instead of a new one.
        lock (g.Server.Gate)
            return g.Server.Rooms.Values.OfType<CasinoRoom>().FirstOrDefault(r => r.Lobby.id == lobbyId)
                ?? (CasinoRoom)g.Server.CreateRoom(g.Server.Data.Lobby(lobbyId), 1000, 1);
    }

    static User Seat(TestGame g, CasinoRoom room, string name)
    {
        // The user joins on the server side only, with no client of their own; the entering player
        // sees them through the room's data, as the stake in RoomInfoBuildsTheBoardOnEntering
        // shows.
        lock (g.Server.Gate)
        {
            var u = g.Server.FindUser(name);
            room.Players.Add(u);
            u.Room = room;
            return u;
        }
    }

    static int State(TestGame g, CasinoRoom room) { lock (g.Server.Gate) return room.State; }

    /// <summary>
    /// Polls the server's state until it equals the one given, and fails with that state's number
    /// if the wait of 30 runs out.
    /// </summary>
    static void WaitState(TestGame g, CasinoRoom room, int state) =>
        Assert.True(Player.WaitFor(() => State(g, room) == state, 30), "state " + state);

    /// <summary>
    /// Unlike Assert.Contains, the failure message carries the whole screen, so a maintainer can
    /// see what was shown instead.
    /// </summary>
    static void Has(string screen, string text) => Assert.True(screen.Contains(text), "'" + text + "' is not on the screen:\n" + screen);

    /// <summary>
    /// A path that finds no object counts as not shown, just as an inactive object does.
    /// </summary>
    static bool Shown(string path) => Player.Find(path, false)?.activeInHierarchy == true;

    /// <summary>
    /// With mine true, only chips marked isOwner count; otherwise the condition holds for every
    /// chip and all of them count.
    /// </summary>
    static int Chips(bool mine = false) =>
        Player.Find("Canvas/chipsPanelTransform").GetComponentsInChildren<ChipSprite>().Count(c => c.isOwner || !mine);

    // Picks a chip and taps doors, each once the last bet is on the table (a tap waits for the answer to the last).
    static void Bet(TestGame g, int chip, params int[] doors)
    {
        // The chip is chosen once for all the doors; in the tests below, chips 0, 1 and 2 put 500,
        // 2.000 and 10.000 on a door.
        g.Run("toggle Canvas/chipsPanelTransform/chipButtons_" + chip + "/toggle on");
        foreach (int d in doors)
        {
            var mine = Player.Find(Doors + d + "/txtOwnerBet").GetComponent<UnityEngine.UI.Text>();
            string before = mine.text;
            g.Click(Doors + d);
            // A refused tap leaves txtOwnerBet as it was and fails here after 5, so the tests tap
            // refusals with g.Click directly.
            Assert.True(Player.WaitFor(() => mine.text != before, 5), "no bet on door " + d);
        }
    }

    [Fact]
    public void RoomInfoBuildsTheBoardOnEntering()
    {
        using var g = Game();
        var room = Table(g, XOCDIA);
        var hung = Seat(g, room, "hung88");
        // Stake arrays are indexed door + 1: index 1 shows on doors_0 as 5.000 and index 3 on
        // doors_2 as 2.000.
        lock (g.Server.Gate) room.Stakes[hung] = new long[] { 0, 5000, 0, 2000, 0, 0, 0 };
        Enter(g, XOCDIA);
        g.WaitFor("txtAllBet \"5.000\"");
        var screen = g.Show();
        Has(screen, "doors_0 [button]\n    txtAllBet \"5.000\"\n    txtOwnerBet \"0\"");
        Has(screen, "doors_2 [button]\n    txtAllBet \"2.000\"\n    txtOwnerBet \"0\"\n  doors_3 [button]\n    txtAllBet \"0\"");
        Has(screen, "nameTxt \"Lan Xinh\"\n    moneyTxt \"250.000\"");
        Assert.True(Chips() > 0);
        Assert.True(Player.WaitFor(() => Shown("Canvas/batdia/timeTxt"), 5));
        // The cancel button must be visible exactly when the room is in BET at the moment of the
        // check.
        Assert.Equal(State(g, room) == CasinoRoom.BET, Shown("Canvas/huycuocBtn"));
    }

    [Fact]
    public void ServerStatesRunTheDish()
    {
        // Every phase is set to 2, so a whole round and the start of the next fit within the waits
        // below.
        using var g = Game(("CASINO_DEAL_SECONDS", "2"), ("CASINO_BET_SECONDS", "2"), ("CASINO_WAIT_SECONDS", "2"),
            ("CASINO_END_SECONDS", "2"), ("CASINO_CALCULATE_SECONDS", "2"));
        Enter(g, XOCDIA);
        var room = Table(g, XOCDIA);
        var dish = Player.Find("Canvas/batdia").GetComponent<BatDia>();
        // The longer wait of 20 covers the phases that may run before the first bets open.
        g.WaitFor("Nhà cái bắt đầu nhận cược", 20);
        Assert.False(dish.isShaking);
        Assert.True(Shown("Canvas/huycuocBtn"));
        g.WaitFor("Nhà cái kết thúc nhận cược");
        Assert.False(Shown("Canvas/huycuocBtn"));
        var screen = g.WaitFor("visImages_3 <visSprites_");
        List<int> faces;
        // The faces are copied under Gate; each visImages_i must show the visSprites_ of the i-th
        // face of the last recorded round.
        lock (g.Server.Gate) faces = ((List<int>)room.History.Last()["faces"]).ToList();
        for (int i = 0; i < 4; i++) Has(screen, "visImages_" + i + " <visSprites_" + faces[i] + ">");
        g.WaitFor("Xin vui lòng chờ ván mới");
        // Once the wait for a new round is announced, the result faces are gone and the dish
        // starts shaking again within 6.
        Assert.DoesNotContain("visImages_", g.Show());
        Assert.True(Player.WaitFor(() => dish.isShaking, 6));
    }

    [Fact]
    public void BetOnADoorMovesChipsAndMoney()
    {
        using var g = Game();
        Enter(g, XOCDIA);
        var room = Table(g, XOCDIA);
        WaitState(g, room, CasinoRoom.BET);
        int before = Chips();
        // Chip 1 on doors_0 takes money from 250.000 to 250.000 − 2.000 = 248.000 and puts the
        // stake in Stakes index 1.
        Bet(g, 1, 0);
        g.WaitFor("txtOwnerBet \"2.000\"");
        var screen = g.WaitFor("moneyTxt \"248.000\"");
        Has(screen, "doors_0 [button]\n    txtAllBet \"2.000\"\n    txtOwnerBet \"2.000\"");
        Assert.True(Chips() > before);
        lock (g.Server.Gate)
        {
            var lan = g.Server.FindUser("lan123");
            Assert.Equal(2000, room.Stakes[lan][1]);
            Assert.Equal(248000, lan.Gold);
        }
    }

    [Fact]
    public void BetErrorsGiveToasts()
    {
        // A bet phase of 8 leaves time for three bets and two refusals before WAIT, and a WAIT of
        // 3 gives the last tap time to fall inside it.
        using var g = Game(("CASINO_BET_SECONDS", "8"), ("CASINO_WAIT_SECONDS", "3"));
        Enter(g, XOCDIA);
        var room = Table(g, XOCDIA);
        WaitState(g, room, CasinoRoom.BET);
        // Chip 0 (500) on doors 0, 1 and 2 fills the three doors a player may use, so the tap on a
        // fourth door is refused.
        Bet(g, 0, 0, 1, 2);
        g.Click(Doors + 3);
        g.WaitFor("Bạn không thể đặt quá 3 cửa");
        // Gold of 100 is below the 500 chip, so the next bet, on a door already used, is refused
        // for money.
        lock (g.Server.Gate) g.Server.FindUser("lan123").Gold = 100;
        g.Click(Doors + 0);
        g.WaitFor("Không đủ tiền");
        WaitState(g, room, CasinoRoom.WAIT);
        g.Click(Doors + 0);
        g.WaitFor("Hiện tại chưa thể đặt cửa");
        // Only the three accepted bets are on record: indices 1 to 3 hold 500 each, and the
        // refused taps added nothing.
        lock (g.Server.Gate) Assert.Equal(new long[] { 0, 500, 500, 500, 0, 0, 0 }, room.Stakes[g.Server.FindUser("lan123")]);
    }

    [Fact]
    public void CancelMyBetsGivesTheChipsBack()
    {
        using var g = Game();
        Enter(g, XOCDIA);
        var room = Table(g, XOCDIA);
        WaitState(g, room, CasinoRoom.BET);
        // Chip 2 (10.000) on doors_4 takes money from 250.000 to 240.000.
        Bet(g, 2, 4);
        g.WaitFor("moneyTxt \"240.000\"");
        Assert.True(Player.WaitFor(() => Chips(mine: true) > 0, 5));
        g.Click("Canvas/huycuocBtn");
        g.WaitFor("Hủy cược thành công");
        var screen = g.WaitFor("moneyTxt \"250.000\"");
        Has(screen, "doors_4 [button]\n    txtAllBet \"0\"\n    txtOwnerBet \"0\"");
        Assert.Equal(0, Chips(mine: true));
        // Cancelling removes the player's entry from Stakes altogether rather than setting it to
        // zero.
        lock (g.Server.Gate) Assert.False(room.Stakes.ContainsKey(g.Server.FindUser("lan123")));
    }

    [Fact]
    public void RoundEndPaysAndAddsHistory()
    {
        // A bet phase of 3 leaves time for one bet, and an END of 5 keeps the result on screen for
        // the checks.
        using var g = Game(("CASINO_BET_SECONDS", "3"), ("CASINO_WAIT_SECONDS", "1"), ("CASINO_END_SECONDS", "5"));
        Enter(g, XOCDIA);
        var room = Table(g, XOCDIA);
        WaitState(g, room, CasinoRoom.BET);
        Bet(g, 1, 0);
        g.WaitFor("moneyTxt \"248.000\"");
        WaitState(g, room, CasinoRoom.END);
        long gold;
        bool even;
        lock (g.Server.Gate)
        {
            gold = g.Server.FindUser("lan123").Gold;
            // mainPot 1 marks an even result, the only result that pays this stake.
            even = (int)room.History.Last()["mainPot"] == 1;
        }
        // The stake is on door 1 (even) only: it pays 1:1 or is lost.
        Assert.Equal(even ? 252000 : 248000, gold);
        var screen = g.WaitFor("chipChangeTxt");
        Has(screen, "moneyTxt \"" + (even ? "252.000" : "248.000") + "\"");
        Has(screen, "chipChangeTxt \"" + (even ? "+" : "-") + "2.000\"");
        // The win effect lights on doors_0 for an even result and on doors_1 otherwise.
        Assert.Equal(even, Shown(Doors + "0/winEfx"));
        Assert.Equal(!even, Shown(Doors + "1/winEfx"));
        g.Click("Canvas/HistoryClick");
        // The popup draws one history row for each round the server has recorded.
        Assert.Equal(room.History.Count, g.Show().Split('\n').Count(l => l.Contains("itemPrefab(Clone)")));
    }

    [Fact]
    public void HistoryPopupAndLuckyPot()
    {
        // A bet phase of 60 keeps Xoc Dia from finishing a round during the test, so its history
        // stays at the three seeded rounds; Bau Cua's bet phase of 1 and wait of 6 bring it to
        // WAIT quickly and keep the lucky pot up long enough to check.
        using var g = Game(("XOCDIA_BET_SECONDS", "60"), ("BAUCUA_BET_SECONDS", "1"), ("BAUCUA_WAIT_SECONDS", "6"),
            ("BAUCUA_LUCKY_CHANCE", "1"));
        var xoc = Table(g, XOCDIA);
        var bau = Table(g, BAUCUA);
        lock (g.Server.Gate)
        {
            // These are three Xoc Dia rounds, with mainPot 1 twice and 2 once, which
            // potsCountTxt_0 and potsCountTxt_1 count as 2 and 1.
            foreach (var (main, f) in new[] { (1, new List<int> { 0, 0, 1, 1 }), (2, new List<int> { 1, 0, 0, 0 }), (1, new List<int> { 1, 1, 1, 1 }) })
                xoc.History.Add(new() { ["mainPot"] = main, ["faces"] = f });
            // Each Bau Cua round takes its first face as its mainPot.
            foreach (var f in new[] { new List<int> { 1, 1, 6 }, new List<int> { 2, 6, 3 } })
                bau.History.Add(new() { ["mainPot"] = f[0], ["faces"] = f });
        }
        Enter(g, XOCDIA);
        g.Click("Canvas/HistoryClick");
        var screen = g.WaitFor("historyPopup");
        Has(screen, "potsCountTxt_0 \"2\"\n    potsCountTxt_1 \"1\"");
        // Rows count from 0 in recorded order and the sprite index is mainPot − 1: row 2 (mainPot
        // 1) shows spriteImages_0 and row 1 (mainPot 2) shows spriteImages_1.
        Has(screen, "itemPrefab(Clone)[2]\n        image <spriteImages_0>");
        Has(screen, "itemPrefab(Clone)[1]\n        image <spriteImages_1>");
        g.Click("Canvas/historyPopup/QuitClick");
        g.Click("Canvas/BackClick");
        Enter(g, BAUCUA, login: false);
        g.Click("Canvas/HistoryClick");
        screen = g.WaitFor("historyPopup");
        // Rounds played since are counted too.
        lock (g.Server.Gate)
            for (int face = 1; face <= 6; face++)
                Has(screen, "potsCountTxt_" + (face - 1) + " \"" + bau.History.Sum(v => ((List<int>)v["faces"]).Count(x => x == face)) + "\"");
        // Row 1 is the second seeded Bau Cua round, with faces 2, 6 and 3, drawn as sprites 1, 5
        // and 2.
        Has(screen, "itemPrefab(Clone)[1]\n        images_0 <spriteImages_1>\n        images_1 <spriteImages_5>\n        images_2 <spriteImages_2>");
        g.Click("Canvas/historyPopup/QuitClick");

        // In WAIT the lucky pot ends on its door as "xN" (after doors picked at random light up in turn).
        WaitState(g, bau, CasinoRoom.WAIT);
        Dictionary<string, object> lucky;
        // The server's luckySlot gives the rate, shown as xN, and the pot, counted from 1, whose
        // door should hold the label.
        lock (g.Server.Gate) lucky = (Dictionary<string, object>)bau.Info()["luckySlot"];
        string label = "txtLucky \"x" + lucky["rate"] + "\"";
        Assert.True(Player.WaitFor(() =>
        {
            var lines = g.Show().Split('\n').ToList();
            int i = lines.FindIndex(l => l.Contains("txtLucky"));
            // The count is checked first, so lines[i] is read only when i is not −1; three lines
            // above txtLucky come its door's line, txtAllBet and txtOwnerBet, and the trailing
            // space keeps doors_1 from matching a longer door name.
            return lines.Count(l => l.Contains("txtLucky")) == 1 && lines[i].Contains(label)
                && lines[i - 3].Contains("doors_" + ((int)lucky["pot"] - 1) + " ");
        }, 6), g.Show());
    }

    [Fact]
    public void PlayerListIsSortedAndChatComesBack()
    {
        using var g = Game();
        var room = Table(g, XOCDIA);
        // khoa_tk is seated before hung88 and lan123 enters last, yet the list expects Hùng, Lan,
        // Khoa, so its order is not the order of joining.
        Seat(g, room, "khoa_tk");
        Seat(g, room, "hung88");
        Enter(g, XOCDIA);
        g.Click("Canvas/playerListView/Show");
        // Row 2 is the third row counting from 0, so all three players are listed when it appears.
        var screen = g.WaitFor("playerDetail(Clone)[2]");
        var names = screen.Split('\n').Where(l => l.Contains("NameTxt")).Select(l => l.Trim()).ToList();
        Assert.Equal(new[] { "NameTxt \"Hùng Cao Thủ\"", "NameTxt \"Lan Xinh\"", "NameTxt \"Khoa\"" }, names);
        Has(screen, "MoneyTxt \"1.200.000\"");

        g.Click("Canvas/chatViewHelper/Show");
        g.Type("Canvas/chatViewHelper/chatListView/inputField", "chào cả nhà");
        g.Click("Canvas/chatViewHelper/chatListView/sendchatButton");
        screen = g.WaitFor("ChatTxt \"chào cả nhà\"");
        Has(screen, "chatView(Clone)\n          NameTxt \"Lan Xinh\"");
        // The sent line comes back into the chat list under the sender's name and is also shown as
        // a toast.
        Has(screen, "userToast\n      txtContent \"chào cả nhà\"");
    }

    [Fact]
    public void ProfileTopupAndBackToTheLobby()
    {
        using var g = Game();
        Enter(g, XOCDIA);
        // Errors logged so far are cleared under the list's own lock, so the later Assert.Empty
        // sees only errors from opening the profile.
        lock (Player.Errors) Player.Errors.Clear();
        g.Click("Canvas/currentUser");
        var screen = g.WaitFor("popupUserPrefab(Clone)");
        Has(screen, "displayName \"Lan Xinh\"\n        asserts \"250.000\"");
        Assert.Empty(Player.Errors);
        g.Click("UIHelper/currentCanvas/popupUserPrefab(Clone)/btnClose");
        g.Click("Canvas/BuyCoinClick");
        g.WaitFor("popupTopup(Clone)");
        g.WaitFor("cellCard(Clone)");
        g.Click("Canvas/BackClick");
        g.WaitFor("lobbyGroup");
        // Leaving through BackClick also takes the player out of the room on the server.
        lock (g.Server.Gate) Assert.Null(g.Server.FindUser("lan123").Room);
    }
}
