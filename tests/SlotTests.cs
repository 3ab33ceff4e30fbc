// Slot jobs (SLOT lobby and Scene_Slot): entering a slot room, spinning (reels, pay lines, win, balance, free
// spins), too little money, the jackpot counter, the two history tabs and leaving. Each test drives the host's
// scenes with the player's commands against the in-process server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Host;
using Xunit;

[Collection("game")]
public class SlotTests
{
    const string Cells = "Canvas/roomGroup/slotGroup/slotContent/";
    const string Spin = "Canvas/slotBehavior/spinBtn";
    const int Lan = 100002;

    // Server draws the test decides: each value picks one reel face (symbols 1..7 with the default weights
    // 30, 25, 20, 15, 10, 5, 2), then the draws are random again.
    sealed class Draws : Random
    {
        static readonly double[] from = { 0, 30, 55, 75, 90, 100, 105, 107 };
        readonly Queue<double> next = new Queue<double>();
        public Draws(params int[][] reels)
        {
            foreach (var f in reels.SelectMany(r => r)) next.Enqueue((from[f - 1] + from[f]) / 2 / 107);
        }
        protected override double Sample() => next.Count > 0 ? next.Dequeue() : base.Sample();
    }

    static void Script(TestGame g, params int[][] reels)
    {
        g.SetServerRandom(new Draws(reels));
    }

    // Logs in, opens the SLOT lobby and waits for its machines.
    static TestGame InLobby(Dictionary<string, string> settings = null)
    {
        var g = new TestGame(settings).Start();
        TemplateWarpClient._wc.recieveDelay = 0.1f; // the inspector's value (1 s), short for the test
        g.LogIn();
        g.OpenLobbyCell(18);
        g.WaitFor("<icon_slot_795>");
        return g;
    }

    // Enters the first machine (bet 100) with short reel turns (the inspector's values, short for the test).
    static TestGame InRoom(Dictionary<string, string> settings = null)
    {
        var g = InLobby(settings);
        g.Click(Cells + "slotCell(Clone)");
        g.WaitFor("betTxt \"100\"");
        SlotUIController.Instance.slotMachine.spinTime = 0.3f;
        SlotUIController.Instance.slotMachine.columnDelay = 0.05f;
        return g;
    }

    static List<GameServer.SlotSpinRecord> Spins(TestGame g)
    {
        lock (g.Server.Gate) return g.Server.SlotSpins.ToList();
    }

    static void WaitSpins(TestGame g, int n) =>
        Assert.True(Player.WaitFor(() => Spins(g).Count >= n, 15), "spins: " + Spins(g).Count);

    // What one reel shows, top to bottom.
    static string Reel(string screen, int c)
    {
        int i = screen.IndexOf("columns_" + c);
        return string.Concat(Enumerable.Range(0, 3).Select(r =>
        {
            int j = screen.IndexOf("<slot_793_", screen.IndexOf("resultImages_" + r, i));
            return screen[j + 10].ToString();
        }));
    }

    [Fact]
    public void EnterListsMachinesAndOpensRoomWithBalanceAndJackpot()
    {
        using var g = InLobby();
        var lobby = g.Show();
        Assert.Contains("slotCell(Clone) [button] <icon_slot_793>\n          funds \"500.000\"", lobby);
        Assert.Contains("<icon_slot_794>\n          funds \"5.000.000\"", lobby);
        Assert.Contains("<icon_slot_795>\n          funds \"50.000.000\"", lobby);
        g.Click(Cells + "slotCell(Clone)[1]");
        var room = g.WaitFor("betTxt \"1.000\"");
        Assert.Contains("userCoinText \"250.000\"", room);
        Assert.Contains("jackPotText \"5.000.000\"", room);
        Assert.Contains("<slot_794_1>", room);
        lock (g.Server.Gate) Assert.Equal(794, g.Server.Users[Lan].Room.Id);
    }

    [Fact]
    public void SpinStopsOnServerFacesShowsLinesWinAndGoesOnWithFreeSpins()
    {
        using var g = InRoom();
        // Line 1 (middle row) pays three 1s, line 2 (top row) three 2s, and three scatters (6) give 5 free
        // spins; the next (free) spin pays nothing.
        Script(g, new[] { 2, 1, 3 }, new[] { 2, 1, 4 }, new[] { 2, 1, 5 }, new[] { 6, 4, 5 }, new[] { 6, 5, 6 },
            new[] { 1, 2, 3 }, new[] { 4, 5, 1 }, new[] { 2, 3, 4 }, new[] { 5, 1, 2 }, new[] { 3, 4, 5 });
        g.Click(Spin);
        var screen = g.WaitFor("<lines_0>");
        Assert.Equal(new[] { "213", "214", "215", "645", "656" }, Enumerable.Range(0, 5).Select(c => Reel(screen, c)));
        Assert.Contains("winText \"65\"", screen);
        Assert.Contains("userCoinText \"249.965\"", screen);
        Assert.Contains("freeTxt \"5\"", screen);
        Assert.DoesNotContain("<lines_1>", screen);
        // Then line 2, after line 1 has gone.
        Assert.True(Player.WaitFor(() => { var s = g.Show(); return s.Contains("<lines_1>") && !s.Contains("<lines_0>"); }, 5));
        var first = Spins(g).Single();
        Assert.Equal((100L, 65L), (first.Bet, first.Win));

        // No tap: the free spin goes by itself and costs nothing.
        screen = g.WaitFor("freeTxt \"4\"");
        Assert.Equal("123", Reel(screen, 0));
        Assert.Contains("userCoinText \"249.965\"", screen);
        var free = Spins(g)[0];
        Assert.Equal((2, 0L), (free.Code, free.Total));
        lock (g.Server.Gate) Assert.Equal(249965, g.Server.Users[Lan].Gold);
    }

    [Fact]
    public void SpinWithTooLittleMoneyToastsAndStops()
    {
        using var g = InRoom();
        lock (g.Server.Gate) g.Server.Users[Lan].Gold = 50;
        g.Run("toggle Canvas/slotBehavior/autoToggle on");
        g.Click(Spin);
        var screen = g.WaitFor("Không đủ tiền");
        Assert.Contains("autoToggle [toggle off]", screen);
        Assert.Empty(Spins(g));
        // The spin is over: a new tap asks again instead of "please wait".
        g.Run("wait 2.5");
        g.Click(Spin);
        Assert.DoesNotContain("Vui lòng chờ", g.Show());
        g.WaitFor("Không đủ tiền");
        Assert.Empty(Spins(g));
    }

    // Another player at the same machine: a bare connection that logs in, joins the machine and spins.
    static void OtherSpins(TestGame g, TcpClient tc, int n)
    {
        int sid = g.User(100003).Session.Id;
        TestGame.Send(tc, GameServer.Req.JoinRoom, sid, "{\"bet\":100,\"type\":1,\"lobbyId\":18}");
        for (int i = 0; i < n; i++) TestGame.Send(tc, GameServer.Req.GameAction, sid, "{\"type\":202}");
    }

    [Fact]
    public void JackpotCounterClimbsToServerValue()
    {
        // Each paid spin adds 10 × its bet to the jackpot; no jackpot or free-spin symbol is drawn.
        using var g = InLobby(new Dictionary<string, string>
            { ["SLOT_JACKPOT_RATE"] = "10", ["SLOT_JACKPOT_WEIGHT"] = "0", ["SLOT_SCATTER_WEIGHT"] = "0" });
        using var tc = g.ConnectOtherPlayer(100003, "hung88", "hung88");
        OtherSpins(g, tc, 1);
        g.WaitFor("funds \"501.000\"");

        g.Click(Cells + "slotCell(Clone)");
        g.WaitFor("jackPotText \"501.000\"");
        OtherSpins(g, tc, 2);
        var seen = new HashSet<string>();
        Assert.True(Player.WaitFor(() => seen.Add(Player.Find("Canvas/jackPotText").GetComponent<UnityEngine.UI.Text>().text)
            && seen.Contains("503.000"), 10), string.Join(" ", seen));
        Assert.True(seen.Count > 2, "the counter steps up: " + string.Join(" ", seen));
        lock (g.Server.Gate) Assert.Equal(503000, ((GameServer.SlotRoom)g.Server.Rooms[793]).Jackpot);
    }

    [Fact]
    public void HistoryTabsListJackpotsAndMySpins()
    {
        using var g = InRoom();
        // Five jackpot symbols (7) on every line: the jackpot.
        Script(g, Enumerable.Range(0, 5).Select(_ => new[] { 7, 7, 7 }).ToArray());
        g.Click(Spin);
        var screen = g.WaitFor("NỔ HŨ 500.002");
        Assert.Contains("userCoinText \"749.902\"", screen);
        g.Click("Canvas/btnHistory");
        var hu = g.WaitFor("Label_DisplayName \"Lan Xinh\"");
        Assert.Contains("Label_Time \"Vừa xong\"\n            Label_Bet \"100\"\n            Label_Win \"500.002\"", hu);
        g.Run("toggle Canvas/popup/tabGroup/tabs_2 on");
        var mine = g.WaitFor("Label_Des \"Đập hũ\"");
        Assert.Contains("Label_Id \"1\"", mine);
        Assert.Contains("Label_Win \"500.002\"", mine);
        // Reopened on the jackpot tab after a second jackpot, the list is asked for again.
        g.Run("toggle Canvas/popup/tabGroup/tabs_1 on");
        g.Click("Canvas/popup/btnClose");
        Assert.True(Player.WaitFor(() => !SlotUIController.Instance.slotBehavior.isSpining, 15));
        Script(g, Enumerable.Range(0, 5).Select(_ => new[] { 7, 7, 7 }).ToArray());
        g.Click(Spin);
        WaitSpins(g, 2);
        g.Click("Canvas/btnHistory");
        Assert.True(Player.WaitFor(() => g.Show().Split("Label_DisplayName \"Lan Xinh\"").Length == 3, 10), g.Show());
    }

    [Fact]
    public void BackDuringSpinLeavesWhenItEndsAndOtherwiseAtOnce()
    {
        using var g = InRoom();
        g.Click(Spin);
        g.Click("Canvas/BackClick");
        var screen = g.WaitFor("Bạn sẽ rời phòng sau khi kết thúc quay");
        Assert.Contains("betTxt", screen);
        lock (g.Server.Gate) Assert.Equal(793, g.Server.Users[Lan].Room.Id);
        WaitSpins(g, 1);
        g.WaitFor("<icon_slot_793>");
        lock (g.Server.Gate) Assert.Null(g.Server.Users[Lan].Room);

        g.Click(Cells + "slotCell(Clone)");
        g.WaitFor("betTxt \"100\"");
        g.Click("Canvas/BackClick");
        g.WaitFor("<icon_slot_793>", 3);
        Assert.Single(Spins(g));
        lock (g.Server.Gate) Assert.Null(g.Server.Users[Lan].Room);
    }
}
