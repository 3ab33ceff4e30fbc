// The three-card tables, Ba Cay, Ba Cay Ga and Lieng (scene Game_BACAY_V2): entered from their lobbies by quick
// play as a player does; the server stand-in seats its house player and deals hands on short timers.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Host;
using Xunit;

[Collection("game")]
public class CardTableTests
{
    const int BACAY = 11, BACAY_GA = 17, LIENG = 15, Lan = 100002;

    // Logs in as lan123, opens the game's lobby and quick-plays: the house player sits at the new table.
    static TestGame Sit(int lobbyId, params (string, string)[] settings)
    {
        var g = new TestGame(settings.ToDictionary(s => s.Item1, s => s.Item2)).Start();
        g.LogIn();
        g.OpenLobbyCell(lobbyId);
        g.WaitFor("quickPlay [button]");
        g.Click("Canvas/roomGroup/roomGroupIn/listRoomGroup/quickPlay");
        g.WaitFor("nameTxt \"Nhà cái\"");
        return g;
    }

    // What a seat shows: its lines of `show` (currentUser = mine, gamers_0 = the house's).
    static string Seat(string screen, string seat)
    {
        var lines = screen.Split('\n');
        int i = System.Array.FindIndex(lines, l => l == "  " + seat);
        return i < 0 ? "" : string.Join("\n", lines.Skip(i + 1).TakeWhile(l => l.StartsWith("    ")));
    }

    static string SeatWaitFor(TestGame g, string seat, string text)
    {
        Assert.True(Player.WaitFor(() => Seat(g.Show(), seat).Contains(text), 15), seat + ": '" + text + "' not shown:\n" + g.Show());
        return Seat(g.Show(), seat);
    }

    static string Text(string block, string name) => Regex.Match(block, name + " \"([^\"]*)\"").Groups[1].Value;

    static long Money(string s) => long.Parse(s.Replace(".", "").Replace("+", ""));

    // The server's shuffle puts these cards {card 1..13, face 1..4} first in every hand (the house is dealt the first
    // three, I the next three); the rest of the deck follows in order.
    sealed class Deck : System.Random
    {
        readonly List<(int, int)> first;
        int n;
        public Deck(params (int, int)[] cards) { first = cards.ToList(); }
        public override int Next()
        {
            int i = first.IndexOf((n / 4 % 13 + 1, n % 4 + 1)), k = n++ % 52;
            return i >= 0 ? i : 52 + k;
        }
    }

    [Fact]
    public void EnteringABaCayTableShowsTheSeatsAndTheRoomBet()
    {
        using var g = Sit(BACAY, ("CARD_START_SECONDS", "60"));
        var screen = g.WaitFor("betValueTxt \"10.000\"");
        var me = Seat(screen, "currentUser");
        var house = Seat(screen, "gamers_0");
        Assert.Contains("nameTxt \"Lan Xinh\"", me);
        Assert.Contains("avatarImg <f2>", me);
        Assert.Contains("moneyTxt \"250.000\"", me);
        Assert.DoesNotContain("ownerImg", me);
        Assert.Contains("avatarImg <1>", house);
        Assert.Contains("moneyTxt \"1.000.000.000.000\"", house);
        Assert.Contains("ownerImg <owner>", house);
        Assert.Contains("sliderBet [slider 1]", screen);
    }

    [Fact]
    public void TheSliderSetsMyBetForTheNextHand()
    {
        using var g = Sit(BACAY, ("CARD_START_SECONDS", "60"));
        SeatWaitFor(g, "currentUser", "BACAY_BetTxt \"10.000\"");
        g.Run("slide Canvas/sliderBet 2");
        g.Run("slide Canvas/sliderBet 3");
        Assert.Contains("betValueTxt \"30.000\"", g.Show());
        SeatWaitFor(g, "currentUser", "BACAY_BetTxt \"30.000\"");
        lock (g.Server.Gate) Assert.Equal(30000, ((CardRoom)g.Server.Users[Lan].Room).Bets[g.Server.Users[Lan]]);
    }

    [Fact]
    public void ARefusedBetPutsTheSliderBackOnTimeout()
    {
        using var g = Sit(BACAY, ("CARD_START_SECONDS", "60"));
        SeatWaitFor(g, "currentUser", "BACAY_BetTxt \"10.000\"");
        TemplateWarpClient._wc.recieveTimeOut = 2; // the inspector's value, short for the test
        lock (g.Server.Gate) g.Server.Users[Lan].Gold = 40000; // spent elsewhere meanwhile
        g.Run("slide Canvas/sliderBet 5");
        Assert.Contains("betValueTxt \"50.000\"", g.Show());
        g.WaitFor("Không đủ tiền");
        var screen = g.WaitFor("sliderBet [slider 1]");
        Assert.Contains("betValueTxt \"10.000\"", screen);
        Assert.Contains("BACAY_BetTxt \"10.000\"", Seat(screen, "currentUser"));
    }

    [Fact]
    public void ABaCayHandIsDealtShownAndSettled()
    {
        using var g = Sit(BACAY, ("CARD_START_SECONDS", "2"), ("BACAY_SHOW_SECONDS", "30"));
        g.SetServerRandom(new Deck((1, 1), (2, 1), (3, 1), (6, 1), (6, 2), (7, 1)));
        int played;
        lock (g.Server.Gate) played = g.Server.Users[Lan].Stats[BACAY].play;
        var screen = g.WaitFor("BACAY_submit_btn [button]");
        Assert.Equal(3, Regex.Matches(screen, "    cardPrefab\\(Clone\\)").Count);
        Assert.Contains("valueCardTxt \"9\"", screen); // 6 + 6 + 7 = 19
        Assert.Contains("remainCardTxt \"3\"", Seat(screen, "gamers_0"));
        g.Click("Canvas/BACAY_submit_btn");
        var me = SeatWaitFor(g, "currentUser", "statusChangeTxt");
        var house = Seat(g.Show(), "gamers_0");
        screen = g.Show();
        Assert.DoesNotContain("BACAY_submit_btn", screen);
        Assert.Equal(6, Regex.Matches(screen, "cardPrefab\\(Clone\\)").Count); // the house's hand laid open
        long chip = Money(Text(me, "chipChangeTxt"));
        Assert.Equal(10000, System.Math.Abs(chip));
        Assert.Equal(-chip, Money(Text(house, "chipChangeTxt")));
        Assert.Equal(chip > 0 ? "Thắng" : "Thua", Text(me, "statusChangeTxt"));
        Assert.Equal(250000 + chip, Money(Text(me, "moneyTxt")));
        var u = g.User(Lan);
        lock (g.Server.Gate)
        {
            Assert.Equal(250000 + chip, u.Gold);
            Assert.Equal(played + 1, u.Stats[BACAY].play);
        }
    }

    [Fact]
    public void TheChickenPotShowsAndChipsFlyFromEverySeat()
    {
        using var g = Sit(BACAY_GA, ("CARD_START_SECONDS", "3"), ("BACAY_SHOW_SECONDS", "30"));
        g.WaitFor("coinBusrtEfxPrefab(Clone)[1] <chipBurst>");
        var screen = g.WaitFor("gaMoneyTxt \"20.000\"");
        Assert.Contains("moneyTxt \"240.000\"", Seat(screen, "currentUser"));
        Assert.DoesNotContain("betValueTxt", screen);
        lock (g.Server.Gate) Assert.Equal(20000, ((CardRoom)g.Server.Users[Lan].Room).Pot);
    }

    [Fact]
    public void LiengRaiseCallAndFoldReachTheServerAndTheSeats()
    {
        using var g = Sit(LIENG, ("CARD_START_SECONDS", "1.5"), ("CARD_HOUSE_SECONDS", "1.2"), ("LIENG_TURN_SECONDS", "20"));
        g.SetServerRandom(new Deck((2, 1), (3, 1), (13, 1))); // the house checks first and calls a raise
        // Raise: my stake goes one table bet above the house's.
        g.WaitFor("LIENG_raise_btn [button]");
        g.Click("Canvas/LIENG_raise_btn");
        var me = SeatWaitFor(g, "currentUser", "statusChangeTxt \"Tố\"");
        Assert.Equal(Money(Text(Seat(g.Show(), "gamers_0"), "BACAY_BetTxt")) + 10000, Money(Text(me, "BACAY_BetTxt")));
        // Call (next hand): every seat's stake is back to the ante; mine matches the house's and the hand is settled.
        var screen = g.WaitFor("LIENG_call_btn [button]");
        Assert.Equal("10.000", Text(Seat(screen, "currentUser"), "BACAY_BetTxt"));
        Assert.Equal("10.000", Text(Seat(screen, "gamers_0"), "BACAY_BetTxt"));
        g.Click("Canvas/LIENG_call_btn");
        me = SeatWaitFor(g, "currentUser", "chipChangeTxt");
        Assert.Equal(Text(Seat(g.Show(), "gamers_0"), "BACAY_BetTxt"), Text(me, "BACAY_BetTxt"));
        // Fold: I lose my ante only.
        g.WaitFor("LIENG_fold_btn [button]");
        g.Click("Canvas/LIENG_fold_btn");
        me = SeatWaitFor(g, "currentUser", "chipChangeTxt");
        Assert.Equal("-10.000", Text(me, "chipChangeTxt"));
        Assert.Equal("Thua", Text(me, "statusChangeTxt"));
        Assert.Equal("+10.000", Text(Seat(g.Show(), "gamers_0"), "chipChangeTxt"));
        var u = g.User(Lan);
        lock (g.Server.Gate)
        {
            Assert.Equal(3, u.Stats[LIENG].play);
            Assert.Equal(u.Gold, Money(Text(me, "moneyTxt")));
        }
    }

    [Fact]
    public void ASeatTapOpensThePlayersInfoAndLeavingReturnsToTheLobby()
    {
        using var g = Sit(BACAY, ("CARD_START_SECONDS", "60"));
        g.Click("Canvas/gamers_0/playerUI");
        var screen = g.WaitFor("popupUserPrefab(Clone)");
        Assert.Contains("displayName \"Nhà cái\"", screen);
        Assert.Contains("asserts \"1.000.000.000.000\"", screen);
        g.Click("Canvas/BackClick");
        g.WaitFor("gameName \"BA CÂY\"");
        lock (g.Server.Gate) Assert.Null(g.Server.Users[Lan].Room);
    }
}
