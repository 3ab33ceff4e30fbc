// Minigame jobs (UIHelper's Minigame, opened from the floating button in the lobby): lucky spin, mini poker,
// their two history tabs, tai xiu rounds and the jackpot counters. Each test drives the host's scenes with the
// player's commands against the in-process server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[Collection("game")]
public class MinigameTests
{
    const string Mini = "UIHelper/currentCanvas/minigame/";
    const string Spin = Mini + "luckySpin/", Poker = Mini + "miniPoker/";
    /// <summary>
    /// User id of the account that Open logs in with; Gold, Rounds and Subscribed all read this
    /// user's entry in the server's tables.
    /// </summary>
    const int Lan = 100002;

    // Server draws the test decides (NextDouble / Next take them in turn), then random again.
    sealed class Draws : System.Random
    {
        /// <summary>
        /// Scripted values, handed out first in first out.
        /// </summary>
        readonly Queue<double> next;
        public Draws(params double[] values) { next = new Queue<double>(values); }
        /// <summary>
        /// Returns the queued values in order, then falls back to the base class's own sequence. A
        /// derived Random's NextDouble returns Sample() directly and Next(n) scales Sample() by n,
        /// so each queued value chooses one server draw.
        /// </summary>
        protected override double Sample() => next.Count > 0 ? next.Dequeue() : base.Sample();
    }

    /// <summary>
    /// Replaces the in-process server's random source, so only the draws listed here are fixed and
    /// the ones after them stay random.
    /// </summary>
    static void Script(TestGame g, params double[] values)
    {
        g.SetServerRandom(new Draws(values));
    }

    // Logs lan123 in and opens a minigame from the floating button (0 mini poker, 1 lucky spin, 2 tai xiu).
    static TestGame Open(string game, Dictionary<string, string> settings = null)
    {
        // Waiting for the display name makes sure the login answer reached the scene before the
        // floating button is used.
        var g = new TestGame(settings).Start();
        g.LogIn();
        g.WaitFor("displayName \"Lan Xinh\"");
        g.Run("wait 0.2");
        Minigame.Instance.miniPoker.spinTime = 0.5f; // the inspector's reel time, short for the test
        // The floating button is clicked first, then its entry named by game.
        g.Click(Mini + "moveButtonUI");
        g.Click(Mini + "moveButtonUI/" + game);
        return g;
    }

    static MiniPoker PokerPanel => Minigame.Instance.miniPoker;
    static LuckySpin SpinPanel => Minigame.Instance.luckySpin;

    /// <summary>
    /// Each server read takes the server's Gate lock, the same lock the tests hold whenever they
    /// change server state.
    /// </summary>
    static long Gold(TestGame g) { lock (g.Server.Gate) return g.Server.Users[Lan].Gold; }

    static int Rounds(TestGame g, int game) { lock (g.Server.Gate) return g.Server.MiniRounds[game].Count; }

    static bool Subscribed(TestGame g, int game) { lock (g.Server.Gate) return g.Server.MiniSubs[game].ContainsKey(Lan); }

    [Fact]
    public void LuckySpinStopsOnServerFacesPaysAndLeavesAfterTheWheel()
    {
        // A jackpot weight of 0 keeps the jackpot face out of the draw, so the two scripted values
        // alone decide the wheels. The history test sets it to 1e12 to force that face instead.
        using var g = Open("playLuckySpin", new() { ["LUCKYSPIN_JACKPOT_WEIGHT"] = "0" });
        g.WaitFor("jackpotTxt \"100.000\"");
        Assert.True(SpinPanel.GetComponent<Animator>().GetBool("isShow"));
        long koin;
        lock (g.Server.Gate) koin = g.Server.Users[Lan].Koin;
        // Large wheel face 3 (1.000 chips), small wheel face 2 (100 gold).
        Script(g, 26.0 / 129, 30.0 / 109);
        // The first click starts the wheel. A second click while it spins only shows the wait
        // toast, and closing mid-spin only announces the leave, so the player is still subscribed
        // to the spin game.
        g.Click(Spin + "SpinBtn_Click");
        Assert.True(Player.WaitFor(() => SpinPanel.isSpin, 5));
        g.Click(Spin + "SpinBtn_Click");
        g.WaitFor("Vui lòng chờ...");
        g.Click(Spin + "CloseBtn_Click");
        g.WaitFor("Bạn sẽ rời game sau khi vòng quay kết thúc.");
        Assert.True(Subscribed(g, GameServer.Server.MiniSpin));

        // The result toast shows only after both wheels have stopped, so the wheel angles,
        // balances and jackpot can be checked on that same screen.
        var screen = g.WaitFor("+1.000" + Global._G.chipName);
        Assert.Equal(60, SpinPanel.largeCircle.transform.eulerAngles.z, 1);
        Assert.Equal(45, SpinPanel.smallCircle.transform.eulerAngles.z, 1);
        Assert.Contains("gold \"249.900\"", screen);
        Assert.Contains("koin \"" + (koin + 1000).FormatNumber() + "\"", screen);
        Assert.Contains("jackpotTxt \"100.010\"", screen);
        // The deferred close runs after the wheel stops: the server subscription is dropped and
        // the panel's animator hides it.
        Assert.True(Player.WaitFor(() => !Subscribed(g, GameServer.Server.MiniSpin), 5));
        Assert.True(Player.WaitFor(() => !SpinPanel.GetComponent<Animator>().GetBool("isShow"), 5));
        Assert.DoesNotContain("SpinBtn_Click", g.Show()); // the closed panel is not on screen
        Assert.Equal(1, Rounds(g, GameServer.Server.MiniSpin));
        Assert.Equal(249900, Gold(g));
    }

    [Fact]
    public void MiniPokerReelSettlesOnServerCards()
    {
        using var g = Open("playMiniPoker");
        g.WaitFor("jackpotTxt \"500.000\"");
        // K♠ K♥ A♠ 3♣ 6♦ (card = (rank - 1) * 4 + suit - 1), each drawn from what is left of a fresh deck.
        var deck = Enumerable.Range(0, 52).ToList();
        // Each pick is k + 0.5 over the size of the deck before the card is removed, so Next over
        // the cards left gives back index k with half a step to spare. For example, card 48 of 52
        // becomes 48.5 / 52.
        var picks = new[] { 48, 51, 0, 9, 22 }.Select(c => { int k = deck.IndexOf(c); deck.RemoveAt(k); return (k + 0.5) / (deck.Count + 1); });
        Script(g, picks.ToArray());
        g.Click(Poker + "lever");
        var list = PokerPanel.loopingList;
        Assert.True(Player.WaitFor(() => PokerPanel.isSpin, 5));
        // The reel must scroll more than 100 units within a second of the spin starting, and no
        // result panel may show while it moves.
        float y = list.rect.localPosition.y;
        Assert.True(Player.WaitFor(() => list.rect.localPosition.y < y - 100, 1), "the reel scrolls");
        Assert.DoesNotContain("resultPanel", g.Show());

        // The payout toast comes after the reel settles; the looping reel is then hidden and the
        // five server cards are shown in order.
        var screen = g.WaitFor("+150" + Global._G.goldName);
        Assert.Contains("resultPanel\n          cards_0\n            image <card_13_1>\n            label \"K♠\"\n          cards_1\n"
            + "            image <card_13_4>\n            label \"K♥\"\n          cards_2\n            image <card_1_1>\n            label \"A♠\"\n"
            + "          cards_3\n            image <card_3_2>\n            label \"3♣\"\n          cards_4\n            image <card_6_3>\n            label \"6♦\"", screen);
        Assert.False(list.gameObject.activeSelf);
        Assert.Contains("gold \"250.050\"", screen);
        Assert.Contains("jackpotTxt \"500.002\"", screen);
        Assert.Equal(250050, Gold(g));
    }

    [Fact]
    public void MiniPokerWithTooLittleMoneyToasts()
    {
        using var g = Open("playMiniPoker");
        g.WaitFor("jackpotTxt \"500.000\"");
        // Fifty gold is below the hand's bet of 100 that the history shows, so the lever is
        // refused before any round is recorded.
        lock (g.Server.Gate) g.Server.Users[Lan].Gold = 50;
        g.Click(Poker + "lever");
        g.WaitFor("Không đủ tiền");
        Assert.False(PokerPanel.isSpin);
        Assert.Equal(0, Rounds(g, GameServer.Server.MiniPoker));
        Assert.Equal(50, Gold(g));
    }

    [Fact]
    public void HistoryTabsListJackpotsAndMyRoundsOfBothGames()
    {
        // Every mini poker hand wins its jackpot; every lucky spin hits the jackpot face.
        using var g = Open("playMiniPoker", new() { ["LUCKYSPIN_JACKPOT_WEIGHT"] = "1e12", ["MINIPOKER_JACKPOT_HAND"] = "0" });
        g.WaitFor("jackpotTxt \"500.000\"");
        g.Click(Poker + "lever");
        // Both conditions are waited on together, so the round is recorded on the server while the
        // reel is still moving. Waiting for isSpin to clear then lets the jackpot win settle.
        Assert.True(Player.WaitFor(() => Rounds(g, GameServer.Server.MiniPoker) == 1 && PokerPanel.isSpin, 5));
        Assert.True(Player.WaitFor(() => !PokerPanel.isSpin, 5));
        GameServer.MiniRecord won;
        // Single also checks that exactly one jackpot win was recorded.
        lock (g.Server.Gate) won = g.Server.MiniJackpotWins[GameServer.Server.MiniPoker].Single();
        // 500.000 on the counter plus the 2 one hand adds, as in the reel test.
        Assert.Equal(500002, won.Win);
        g.Click(Poker + "btnHistory");
        var screen = g.WaitFor("Label_Win \"500.002\"");
        Assert.Contains("Label_DisplayName \"Lan Xinh\"", screen);
        Assert.Contains("Label_Bet \"100\"", screen);
        // Tab 1 lists the player's own rounds, keyed by the record id; winnings are shown through
        // LongConverter.ToK.
        g.Run("toggle " + Mini + "popup/tabGroup/tabs_1 on");
        screen = g.WaitFor("Label_Id \"" + won.Id + "\"");
        Assert.Contains("Label_Win \"" + LongConverter.ToK(won.Total) + "\"", screen);
        g.Run("toggle " + Mini + "popup/tabGroup/tabs_0 on"); // the lucky spin's history opens on this tab
        g.Click(Mini + "popup/btnClose");
        g.Click(Poker + "CloseBtn_Click");
        // The poker panel has to be closed before the floating button can open the lucky spin.
        Assert.True(Player.WaitFor(() => !PokerPanel.isShow, 5));

        g.Click(Mini + "moveButtonUI");
        g.Click(Mini + "moveButtonUI/playLuckySpin");
        g.WaitFor("jackpotTxt \"100.000\"");
        g.Click(Spin + "SpinBtn_Click");
        Assert.True(Player.WaitFor(() => Rounds(g, GameServer.Server.MiniSpin) == 1 && SpinPanel.isSpin, 5));
        lock (g.Server.Gate) won = g.Server.MiniJackpotWins[GameServer.Server.MiniSpin].Single();
        g.Click(Spin + "btnHistory");
        screen = g.WaitFor("Label_Win \"" + LongConverter.ToK(won.Win) + "\"");
        Assert.Contains("Label_Bet \"200\"", screen);
        g.Run("toggle " + Mini + "popup/tabGroup/tabs_1 on");
        screen = g.WaitFor("Label_Id \"" + won.Id + "\"");
        Assert.Contains("Label_Win \"" + LongConverter.ToK(won.Gold) + "\"", screen);
        Assert.Contains("Label_Des \"Thắng\"", screen);
    }

    [Fact]
    public void TaiXiuShowsTheServersRoundAsItMovesOn()
    {
        // Short phases let a whole round turn over within the waits below.
        using var g = Open("playTaiXiu", new() { ["TAIXIU_BET_SECONDS"] = "3", ["TAIXIU_RESULT_SECONDS"] = "2" });
        g.WaitFor("txtMatchId \"#");
        Assert.True(Subscribed(g, GameServer.Server.MiniTaiXiu));
        // " = " appears only in the result line, so this waits up to 6 seconds for the betting
        // phase to end.
        var screen = g.WaitFor(" = ", 6);
        int[] faces;
        int match;
        lock (g.Server.Gate) { faces = g.Server.TxFaces; match = g.Server.TxMatch; }
        Assert.Contains("txtMatchId \"#" + match + "\"", screen);
        int sum = faces.Sum();
        // A sum of 11 or more reads TÀI and anything lower XỈU; for example 3 + 4 + 5 = 12 gives
        // TÀI.
        Assert.Contains($"txtResult \"{faces[0]} - {faces[1]} - {faces[2]} = {sum} {(sum >= 11 ? "TÀI" : "XỈU")}\"", screen);
        // No one bet, so the totals stay zero.
        Assert.Contains("txtTotalTai \"0\"", screen);
        Assert.Contains("txtCountXiu \"0\"", screen);
        // In the next match the result line is gone and the timer counts down from the 3-second
        // betting phase.
        screen = g.WaitFor("txtMatchId \"#" + (match + 1) + "\"", 5);
        Assert.DoesNotContain("txtResult", screen);
        Assert.Matches("txtTime \"[123]\"", screen);
    }

    [Fact]
    public void JackpotCounterFollowsOtherPlayersSpins()
    {
        // Each spin adds 5 × its price (200) to the lucky spin jackpot.
        using var g = Open("playLuckySpin", new() { ["LUCKYSPIN_JACKPOT_RATE"] = "5", ["LUCKYSPIN_JACKPOT_WEIGHT"] = "0" });
        g.WaitFor("jackpotTxt \"100.000\"");
        // A second client on its own session, so the jackpot changes come from someone else's
        // spins.
        using var tc = g.ConnectOtherPlayer(100003, "hung88", "hung88");
        int sid = g.User(100003).Session.Id;
        // Raw messages sent on that session; the three 202 messages lead to three recorded rounds.
        // At 5 × 200 each, they raise the jackpot from 100.000 to 103.000.
        TestGame.Send(tc, GameServer.Server.MiniSpin, sid, "{\"type\":23,\"bet\":0,\"chipType\":1}");
        for (int i = 0; i < 3; i++) TestGame.Send(tc, GameServer.Server.MiniSpin, sid, "{\"type\":202}");
        var seen = new HashSet<string>();
        var text = SpinPanel.jackpotTxt;
        // seen.Add is true only for a text not seen before, so the check passes once a new value
        // arrives while 103.000 is among the values seen. Every value shown along the way is kept
        // for the next assertion.
        Assert.True(Player.WaitFor(() => seen.Add(text.text) && seen.Contains("103.000"), 10), string.Join(" ", seen));
        // More than two distinct values means the counter showed steps between its start and
        // 103.000.
        Assert.True(seen.Count > 2, "the counter steps up: " + string.Join(" ", seen));
        lock (g.Server.Gate) Assert.Equal(103000, g.Server.LuckyJackpot);
        Assert.Equal(3, Rounds(g, GameServer.Server.MiniSpin));
    }
}
