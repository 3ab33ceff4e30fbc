// Profile and social jobs: my info popup, edit profile, change password, the usercp scene, another player's
// info, friends, messages and announcements, each driven through the host's scenes and commands.
using System;
using System.Linq;
using GameServer;
using Host;
using Xunit;

[Collection("game")]
public class ProfileTests
{
    /// <summary>
    /// Path of the info popup opened from the HUD's usercp button.
    /// </summary>
    const string Info = "Canvas/popup_info(Clone)";
    const int Lan = 100002, Minh = 100001, Hung = 100003;

    static TestGame LogIn(string user = "lan123", string pass = "lan123")
    {
        // Enter waits for both the user id and a lobby cell, so the lobby has loaded before any
        // test clicks.
        var g = new TestGame().Start();
        Enter(g, user, pass);
        return g;
    }

    static void Enter(TestGame g, string user, string pass)
    {
        g.LogIn(user, pass);
        g.WaitFor("userId \"ID: ");
        g.WaitFor("lobbyCell(Clone)");
    }

    [Fact]
    public void MyInfoPopupShowsNameBalanceAndStats()
    {
        using var g = LogIn();
        g.Click("Canvas/hudGroup/btnUsercp");
        // The chip balance is the seeded 1.500.000 plus the login bonus; Part cuts the screen down
        // to the popup's subtree so text elsewhere can't match.
        var info = TestGame.Part(g.WaitFor("asserts1 \"" + (1500000 + g.LoginBonus).FormatNumber() + "\""), "popup_info(Clone)");
        Assert.Contains("displayName \"Lan Xinh\"", info);
        Assert.Contains("asserts \"250.000\"", info);
        g.Run("toggle " + Info + "/tabGroup/tabs_1 on");
        var stats = TestGame.Part(g.WaitFor("gameName \"Ba Cây\""), "contentStat");
        Assert.Contains("gameName \"Tiến Lên\"", stats);
        Assert.Contains("winCount \"30\"", stats);
        Assert.Contains("loseCount \"25\"", stats);
        Assert.True(stats.IndexOf("Tiến Lên") < stats.IndexOf("Ba Cây"), "sorted by level");
        // Closed, the popup gives the lobby its listeners back: a game's lobby opens.
        g.Click(Info + "/btnClose");
        g.OpenLobbyCell(11);
        g.WaitFor("gameName \"BA CÂY\"");
    }

    [Fact]
    public void EditProfileSavesAndRefreshesTheName()
    {
        using var g = LogIn();
        g.Click("Canvas/hudGroup/btnUsercp");
        // The update form opens with the mobile number already filled from the server.
        g.WaitFor("btnUpdate");
        g.Click(Info + "/popupUserinfo/btnUpdate");
        g.WaitFor("textMobile [input \"0912345678\"]");
        g.Type(Info + "/updateGroup/textAccount", "Lan Moi");
        g.Type(Info + "/updateGroup/textPassport", "B1234567");
        // Choosing male is stored on the server as gender 1, as the tuple below checks.
        g.Run("toggle " + Info + "/updateGroup/gender/male on");
        g.Click(Info + "/updateGroup/btnUpdate");
        g.WaitFor("Thay đổi thông tin cá nhân thành công");
        Assert.Contains("displayName \"Lan Moi\"", TestGame.Part(g.WaitFor("displayName \"Lan Moi\""), "popupUserinfo"));
        var u = g.User(Lan);
        Assert.Equal(("Lan Moi", "B1234567", 1, "0912345678"), (u.DisplayName, u.Passport, u.Gender, u.Mobile));
    }

    [Fact]
    public void ChangePasswordThenLogInWithTheNewOne()
    {
        using var g = LogIn();
        g.Click("Canvas/hudGroup/btnUsercp");
        g.WaitFor("btnChangePass");
        g.Click(Info + "/popupUserinfo/btnChangePass");
        var p = Info + "/changepassGroup/";
        g.WaitFor("textOldPass");
        g.Type(p + "textOldPass", "lan123");
        g.Type(p + "textNewPass", "lan999");
        g.Type(p + "textRePass", "lan999");
        g.Click(p + "btnUpdate");
        g.WaitFor("Đổi mật khẩu thành công");
        // The game opened again on a phone that saved nothing: the new password logs in.
        Player.Quit();
        // Statics must be reset before Player.Start can run a second time. The fresh data
        // directory means no saved login, while the same server keeps the changed password.
        TestGame.ResetStatics();
        var s = g.Settings;
        s.DataDir = g.DataDir + "-2";
        Player.Start(s);
        Enter(g, "lan123", "lan999");
        Assert.Contains("ID: 100002", g.Show());
    }

    [Fact]
    public void UserCpSceneShowsStatsAndChangesAvatar()
    {
        using var g = LogIn();
        g.Run("load usercp");
        var screen = g.WaitFor("gameName \"Ba Cây\"");
        Assert.Contains("userId \"ID:100002\"", screen);
        Assert.Contains("chip \"" + (1500000 + g.LoginBonus).FormatNumber() + "\"", screen);
        // The avatar is f2 before the change.
        Assert.Contains("avatarImg <f2>", TestGame.Part(screen, "avaGroup"));
        g.Click("Canvas/titleAva");
        g.WaitFor("avatar <m4>");
        g.Click("Canvas/tabAva/avaContent/avaCell(Clone)[6]");
        // The click only counts once the server has stored the new avatar.
        Assert.True(Player.WaitFor(() => g.User(Lan).Avatar == "m1", 10));
        g.Click("Canvas/titleInfo");
        Assert.Contains("avatarImg <m1>", TestGame.Part(g.WaitFor("avatarImg <m1>"), "avaGroup"));
        // Stats with a row of two badges: the row shows with those two.
        lock (g.Server.Gate) g.Server.Handlers[Req.UserStat] = TwoBadgeStat(g.Server);
        g.Run("load usercp");
        Assert.Contains("statIcon2 <2_4>", TestGame.Part(g.WaitFor("gameName \"Liêng\""), "contentStat"));
        // Back from usercp returns to the lobby's HUD.
        g.Click("Canvas/btnBack");
        g.WaitFor("btnUsercp");
    }

    [Fact]
    public void TopUserInfoAddsThenDeletesFriend()
    {
        using var g = LogIn();
        g.Click("Canvas/botGroup/btnRanking");
        g.WaitFor("displayName \"Đại lý Minh\"");
        // The first ranking row is the one this test befriends.
        g.Click("Canvas/contentTopUser/cellTopUser(Clone)");
        g.WaitFor("btnAddFriend");
        g.Click("Canvas/popupUserInfo/popupUserinfo/btnAddFriend");
        g.WaitFor("Kết bạn thành công");
        // Friend ids are stored in the logged-in user's server record.
        Assert.Contains(Minh, g.User(Lan).Friends);
        // Back to the lobby and to the ranking again: now a friend, the popup offers to delete.
        g.Click("Canvas/btnBack");
        g.WaitFor("lobbyCell(Clone)");
        g.Click("Canvas/botGroup/btnRanking");
        g.WaitFor("displayName \"Đại lý Minh\"");
        g.Click("Canvas/contentTopUser/cellTopUser(Clone)");
        g.WaitFor("btnDeleteFriend");
        g.Click("Canvas/popupUserInfo/popupUserinfo/btnDeleteFriend");
        g.WaitFor("Xóa bạn thành công");
        Assert.DoesNotContain(Minh, g.User(Lan).Friends);
        // The popup closes, and the row opens it again; stats with a row of two badges show that row with those two.
        Assert.True(Player.WaitFor(() => !g.Show().Contains("popupUserInfo"), 5), "the popup stayed:\n" + g.Show());
        g.Click("Canvas/contentTopUser/cellTopUser(Clone)");
        g.WaitFor("btnAddFriend");
        // The handler is swapped just before the stats tab is toggled, so that tab's request gets
        // the two-badge answer.
        lock (g.Server.Gate) g.Server.Handlers[Req.UserStat] = TwoBadgeStat(g.Server);
        g.Run("toggle Canvas/popupUserInfo/tabGroup/tabs_1 on");
        Assert.Contains("statIcon2 <2_4>", TestGame.Part(g.WaitFor("gameName \"Liêng\""), "contentStat"));
    }

    // The server's stats answer: one row, Liêng, with two badges (60 wins, 300 games).
    static Action<Client, System.Text.Json.JsonElement> TwoBadgeStat(Server s) => (c, r) => s.Reply(c, Req.UserStat, RC.OK, new { data = new[] { new {
        zoneId = 15, zoneDesc = "Liêng", level = 2, win = 60, loss = 1, archs = new[] { new { type = 0, actual = 60 }, new { type = 3, actual = 300 } } } } });

    // Wraps the server's handler of a request: once the returned action has run, its next request is refused.
    static Action FailOnce(TestGame g, int req)
    {
        // Captured by both lambdas; the returned action sets it and the wrapper clears it, so
        // exactly one later request fails.
        bool failNext = false;
        // The handler in place before wrapping, read before the replacement is installed; it still
        // serves every request that isn't refused.
        var handler = g.Server.Handlers[req];
        g.Server.Handlers[req] = (c, r) => { if (failNext) { failNext = false; g.Server.Reply(c, req, RC.BAD_REQUEST, null); } else handler(c, r); };
        return () => failNext = true;
    }

    [Fact]
    public void FriendsListDetailsMessageAndDelete()
    {
        // The client isn't started yet, so friends, handlers and messages can be seeded before its
        // first requests.
        using var g = new TestGame();
        // Both directions are added so each user lists the other.
        lock (g.Server.Gate) { g.User(Lan).Friends.Add(Minh); g.User(Minh).Friends.Add(Lan); }
        var failNext = FailOnce(g, Req.GetFriends);
        g.Start();
        // This player is connected, so that friend shows as online and the other as offline.
        using var minh = g.ConnectOtherPlayer(Minh, "daily_minh", "minh1234");
        Enter(g, "lan123", "lan123");
        var f = "Canvas/popup_friend(Clone)/";
        // My info popup, woken after the friends popup, shares its callbacks: reopened, friends takes them back.
        g.Click("Canvas/botGroup/btnFriend");
        g.WaitFor("friendCell(Clone)[1]");
        g.Click(f + "btnClose");
        g.Click("Canvas/hudGroup/btnUsercp");
        g.WaitFor("asserts1");
        g.Click(Info + "/btnClose");
        g.Click("Canvas/botGroup/btnFriend");
        var list = TestGame.Part(g.WaitFor("friendCell(Clone)[1]"), "scrollViewFriend");
        // Sorted by name, each with its online mark.
        Assert.Matches("friendCell\\(Clone\\) \\[button\\]\\n *tagOn <online>\\n.*\\n *displayName \"Đại lý Minh\"", list);
        Assert.Matches("tagOff <offline>\\n.*\\n *displayName \"Hùng Cao Thủ\"", list);
        // Cell [1] is the second name in sorted order, the offline friend.
        g.Click(f + "listFriendGroup/scrollViewFriend/friendCell(Clone)[1]");
        var details = TestGame.Part(g.WaitFor("status \"Rời mạng\""), "infoGroup");
        Assert.Contains("displayName \"Hùng Cao Thủ\"", details);
        Assert.Contains("assertGold \"1.200.000\"", details);
        g.Click(f + "infoGroup/btnSendMess");
        g.WaitFor("GỬI TIN NHẮN");
        g.Type(f + "popupSendMess/title", "Hello");
        g.Type(f + "popupSendMess/content", "Choi khong?");
        g.Click(f + "popupSendMess/btnSend");
        g.WaitFor("Gửi tin nhắn thành công");
        Assert.Contains(g.User(Hung).Messages, m => m.SenderId == Lan && m.Title == "Hello" && m.Content == "Choi khong?");
        g.Click(f + "infoGroup/btnDeleteFriend");
        g.WaitFor("Xác nhận muốn xóa Hùng Cao Thủ");
        // Btn_2 confirms the delete question.
        g.Click("UIHelper/currentCanvas/PopupMessage(Clone)/Btn_2");
        g.WaitFor("Đã xóa bạn thành công");
        Assert.True(Player.WaitFor(() => !g.Show().Contains("friendCell(Clone)[1]"), 10));
        Assert.DoesNotContain(Hung, g.User(Lan).Friends);
        // The last friend deleted and the refresh failing: no list, no details or buttons of a former friend.
        lock (g.Server.Gate) failNext();
        lock (Player.Errors) Player.Errors.Clear();
        g.Click(f + "infoGroup/btnDeleteFriend");
        g.WaitFor("Xác nhận muốn xóa Đại lý Minh");
        g.Click("UIHelper/currentCanvas/PopupMessage(Clone)/Btn_2");
        g.WaitFor("Chưa có bạn bè");
        // No details or buttons of the removed friend may stay on screen.
        Assert.DoesNotContain("btnDeleteFriend", g.Show());
        lock (Player.Errors) Assert.Empty(Player.Errors);
    }

    [Fact]
    public void MessagesReadReplyClaimAllAndDelete()
    {
        using var g = new TestGame();
        lock (g.Server.Gate)
        {
            var lan = g.User(Lan);
            // Two rewards worth 20000 and 5000 are seeded, so claiming both gives 1.500.000 +
            // 25.000 = 1.525.000 chips plus the login bonus.
            g.Server.AddMessage(lan, new Msg { Type = Msg.REWARD, Title = "Quà tân thủ", Content = "Chip", Value = 20000 });
            g.Server.AddMessage(lan, new Msg { Type = Msg.REWARD, Title = "Quà sự kiện", Content = "Chip", Value = 5000 });
            g.Server.AddMessage(lan, new Msg { Type = Msg.USER, SenderId = Hung, SenderName = "Hùng Cao Thủ", Title = "Chào", Content = "Làm ván không?" });
        }
        // Wrapped before Start, so the wrapper serves every message fetch.
        var failNext = FailOnce(g, Req.GetMessages);
        g.Start();
        Enter(g, "lan123", "lan123");
        var badge = "Canvas/botGroup/btnMessage/messageCount";
        // find with false; the badge must become active once unread messages are loaded.
        Assert.True(Player.WaitFor(() => Player.Find(badge, false)?.activeInHierarchy == true, 10), "new-message badge");
        g.Click("Canvas/botGroup/btnMessage");
        g.WaitFor("Người gửi : Hùng Cao Thủ - (Chào)");
        var d = "Canvas/messDialog/";
        // Claim all the rewards: a popup, and the balance goes up.
        g.Click(d + "btnReceiveAll");
        g.WaitFor("Nhận toàn bộ phần thưởng thành công.");
        g.WaitFor("koin \"" + (1525000 + g.LoginBonus).FormatNumber() + "\"");
        Assert.Equal(1525000 + g.LoginBonus, g.User(Lan).Koin);
        g.Click("UIHelper/currentCanvas/PopupMessage(Clone)/Btn_1");
        // Read the player's message: its text shows and the badge goes.
        g.Click(d + "content/cellMess(Clone)/readMess");
        var detail = TestGame.Part(g.WaitFor("Tiêu đề: Chào"), "detailMessDialog");
        Assert.Contains("Nội dung: Làm ván không?", detail);
        Assert.True(Player.WaitFor(() => Player.Find(badge, false)?.activeInHierarchy != true, 10), "badge drops");
        // Reply to the sender.
        g.Click(d + "detailMessDialog/btnReply");
        g.WaitFor("GỬI TIN NHẮN");
        g.Type(d + "popupSendMess/title", "Re: Chào");
        g.Type(d + "popupSendMess/content", "Ok");
        g.Click(d + "popupSendMess/btnSend");
        g.WaitFor("Gửi tin nhắn thành công");
        Assert.Contains(g.User(Hung).Messages, m => m.SenderId == Lan && m.Title == "Re: Chào");
        // Delete one (the message read), then all.
        g.Click(d + "content/cellMess(Clone)/readMess");
        g.WaitFor("Tiêu đề: Chào");
        g.Click(d + "detailMessDialog/btnDelete");
        g.WaitFor("Bạn có đồng ý xóa tin nhắn");
        g.Click("UIHelper/currentCanvas/PopupMessage(Clone)/Btn_2");
        g.WaitFor("Đã xóa tin nhắn thành công");
        // Three seeded messages less the one deleted.
        Assert.Equal(2, g.User(Lan).Messages.Count);
        Player.Wait(1);
        g.Click(d + "btnDeleteAll");
        g.WaitFor("Bạn có đồng ý xóa tin nhắn");
        g.Click("UIHelper/currentCanvas/PopupMessage(Clone)/Btn_2");
        g.WaitFor("Chưa có tin nhắn nào!");
        Assert.Empty(g.User(Lan).Messages);
        // A new message after the empty list shows, a failed fetch in between changing nothing.
        lock (g.Server.Gate) { g.Server.AddMessage(g.User(Lan), new Msg { Type = Msg.USER, SenderId = Hung, SenderName = "Hùng Cao Thủ", Title = "Lại", Content = "Chơi?" }); failNext(); }
        lock (Player.Errors) Player.Errors.Clear();
        g.Click(d + "btnReceiveAll");
        // The first claim-all fails, and the second one's fetch shows the new message.
        g.WaitFor("Nhận thưởng thất bại");
        g.Click("UIHelper/currentCanvas/PopupMessage(Clone)/Btn_1");
        g.Click(d + "btnReceiveAll");
        g.WaitFor("Người gửi : Hùng Cao Thủ - (Lại)");
        // The content container has height, so the rows are really laid out.
        Assert.True(((UnityEngine.RectTransform)Player.Find(d + "content", false).transform).sizeDelta.y > 0, "messages seen");
        lock (Player.Errors) Assert.Empty(Player.Errors);
    }

    [Fact]
    public void AnnouncementsTabsTextAndLink()
    {
        using var g = new TestGame();
        // An announcement with display type 1 whose data is a link, added to the server's data
        // before Start so tab 1 serves it.
        g.Server.Data.system_messages.Add(new SystemMessageDef { id = 99, type = 1, title = "Sự kiện Tết", content = "", contentDisplayType = 1, contentData = "https://event.example/tet", createdDate = "2024-02-01" });
        // Each announcement tab fetch goes through this wrapper.
        var failNext = FailOnce(g, Req.SystemMessage);
        g.Start();
        Enter(g, "lan123", "lan123");
        g.Click("Canvas/botGroup/btnAnnouce");
        var a = "Canvas/popup_annouce(Clone)/";
        g.WaitFor("title \"Khuyến mãi nạp thẻ\"");
        g.Run("toggle " + a + "tabGroup/tabs_2 on");
        g.Run("toggle " + a + "tabGroup/tabs_1 on"); // tab 2 still loading: refused
        g.WaitFor("title \"Luật chơi Xóc Đĩa\"");
        g.Click(a + "contentAnnouce/cellButton(Clone)/open");
        g.WaitFor("Nhà cái xóc 4 quân vị và mở bát.");
        g.Click("UIHelper/currentCanvas/PopupMessage(Clone)/Btn_1");
        // Tab 1 fails once: the tabs still switch, the cached tab 2 comes back as it was.
        g.Run("toggle " + a + "tabGroup/tabs_2 on");
        lock (g.Server.Gate) failNext();
        g.Run("toggle " + a + "tabGroup/tabs_1 on");
        Assert.True(Player.WaitFor(() => !g.Show().Contains("Xóc Đĩa"), 10));
        g.Run("toggle " + a + "tabGroup/tabs_2 on");
        g.WaitFor("title \"Luật chơi Xóc Đĩa\"");
        g.Run("toggle " + a + "tabGroup/tabs_1 on");
        // Tab 1 again, now served, lists the added link announcement next to the built-in ones.
        var list = TestGame.Part(g.WaitFor("title \"Sự kiện Tết\""), "contentAnnouce");
        Assert.Contains("title \"Chào mừng bạn\"", list);
        // Short wait before clicking the link announcement.
        Player.Wait(0.5f);
        // g.Run returns the command's output, which records the URL opened.
        Assert.Contains("OpenURL https://event.example/tet", g.Run("click " + a + "contentAnnouce/cellButton(Clone)/open"));
    }

    [Fact]
    public void ProfileErrorsShowTheirToasts()
    {
        using var g = LogIn();
        g.Click("Canvas/hudGroup/btnUsercp");
        g.WaitFor("btnUpdate");
        g.Click(Info + "/popupUserinfo/btnUpdate");
        g.WaitFor("textAccount");
        // A 3-character name breaks the 4 to 25 character rule, so the update is refused.
        g.Type(Info + "/updateGroup/textAccount", "Lan");
        g.Type(Info + "/updateGroup/textPassport", "1");
        g.Click(Info + "/updateGroup/btnUpdate");
        g.WaitFor("Tên hiển thị phải từ 4 đến 25 ký tự");
        g.Click(Info + "/updateGroup/btnClose");
        var p = Info + "/changepassGroup/";
        g.Click(Info + "/popupUserinfo/btnChangePass");
        g.WaitFor("textOldPass");
        g.Type(p + "textOldPass", "lan123");
        g.Type(p + "textNewPass", "lan999");
        // The retyped password differs from the new one; after that the old password is wrong
        // while the two new fields match.
        g.Type(p + "textRePass", "lan998");
        g.Click(p + "btnUpdate");
        g.WaitFor("Mật khẩu mới và mật khẩu nhập lại khác nhau");
        g.Type(p + "textOldPass", "wrong1");
        g.Type(p + "textRePass", "lan999");
        g.Click(p + "btnUpdate");
        g.WaitFor("Mật khẩu cũ không đúng");
        // Neither refused attempt changed the stored password.
        Assert.Equal("lan123", g.User(Lan).Password);
        // A message without a title.
        g.Click(Info + "/btnClose");
        g.Click("Canvas/botGroup/btnFriend");
        g.WaitFor("friendCell(Clone)");
        var f = "Canvas/popup_friend(Clone)/";
        g.Click(f + "infoGroup/btnSendMess");
        // Only content is typed, so the empty title is refused.
        g.Type(f + "popupSendMess/content", "Hi");
        g.Click(f + "popupSendMess/btnSend");
        g.WaitFor("Tiêu đề và nội dung không được trống");
        // Nothing reached the friend's inbox.
        Assert.Empty(g.User(Hung).Messages);
    }

    // The cell of the achievements or quests tab that shows the text (its button's path).
    static string Cell(string screen, string tab, string text)
    {
        // Searches the screen dump for the first line with the text, then walks up to the
        // cellAchieve line that contains it. That line's trimmed text, with its clone index,
        // becomes the path segment.
        var lines = screen.Split('\n');
        int i = Array.FindIndex(lines, l => l.Contains("content \"" + text + "\""));
        while (i > 0 && !lines[i].TrimStart().StartsWith("cellAchieve")) i--;
        return "UIHelper/currentCanvas/popupUserPrefab(Clone)/" + tab + "/" + lines[i].Trim() + "/button";
    }

    // My info popup offers the achievements and quests tabs only at a table (there no "ĐI ĐẾN": it needs the lobby,
    // where the tabs are hidden): my avatar at the Xoc Dia table, claim one of each.
    [Fact]
    public void AchievementsAndQuestsClaimFromMyInfoAtATable()
    {
        // A 60-second betting phase keeps the table steady while the popup is used.
        using var g = new TestGame(new() { ["CASINO_BET_SECONDS"] = "60" });
        // Three games recorded for the player in zone 19 before Start, the three the daily quest
        // asks for.
        lock (g.Server.Gate) for (int i = 0; i < 3; i++) g.Server.RecordGame(g.User(Lan), 19, -1);
        g.Start();
        Enter(g, "lan123", "lan123");
        g.OpenLobbyCell(19);
        g.WaitFor("txtAllBet");
        // The player's own seat at the table opens the info popup with its extra tabs.
        g.Click("Canvas/currentUser");
        var p = "UIHelper/currentCanvas/popupUserPrefab(Clone)/";
        g.WaitFor("tabs_3");
        g.Run("toggle " + p + "tabGroup/tabs_2 on");
        var screen = g.WaitFor("Thắng 10 ván bất kỳ");
        // ĐI ĐẾN needs the lobby, so it is never offered at a table.
        Assert.DoesNotContain("ĐI ĐẾN", screen);
        g.Click(Cell(screen, "tabAchievement/contentAchi", "Thắng 10 ván bất kỳ"));
        g.WaitFor("Nhận thưởng thành công. Phần thưởng là 1.000 Win");
        g.Run("toggle " + p + "tabGroup/tabs_3 on");
        g.Click(Cell(g.WaitFor("Chơi 3 ván bất kỳ trong ngày"), "tabQuest/contentQuest", "Chơi 3 ván bất kỳ trong ngày"));
        g.WaitFor("Nhận thưởng thành công. Phần thưởng là 1.000 Chip");
        var u = g.User(Lan);
        // Gold rises from 250.000 by the 1.000 Win reward to 251.000; chips rise by the 1.000 Chip
        // reward above 1.500.000 plus the bonus.
        lock (g.Server.Gate) Assert.Equal((251000L, 1501000 + g.LoginBonus), (u.Gold, u.Koin));
        // My info again: the gold credited.
        g.Click(p + "btnClose");
        g.Click("Canvas/currentUser");
        g.WaitFor("asserts \"251.000\"");
    }

    // The maker of a table owns it (the house only sits in) and hands it over from the other seat's info.
    [Fact]
    public void TableOwnerChangesOwnerFromASeatsInfo()
    {
        using var g = LogIn();
        g.OpenLobbyCell(11);
        g.WaitFor("gameName \"BA CÂY\"");
        g.Click("Canvas/roomGroup/roomGroupIn/listRoomGroup/createTable");
        g.WaitFor("createListValueTable");
        g.Run("wait 0.2");
        g.Click("Canvas/createTablePopup/btnChooseValue");
        // Picks a table value from the gold list before creating the table.
        g.Click("Canvas/createTablePopup/valueGroup/goldList/parrentGoldGroup/cellTable(Clone)[4]");
        g.Click("Canvas/createTablePopup/createListValueTable");
        // After creation the owner mark sits on the player's own seat, next to the house seat.
        Assert.Contains("ownerImg <owner>", TestGame.Part(g.WaitFor("nameTxt \"Nhà cái\""), "currentUser"));
        g.Click("Canvas/gamers_0/playerUI");
        g.WaitFor("btnChangeOwner");
        g.Click("UIHelper/currentCanvas/popupUserPrefab(Clone)/popupUserinfo/btnChangeOwner");
        g.WaitFor("Chuyển chủ phòng thành công");
        // After the transfer the mark moves to the other seat, the player's seat loses it, and the
        // server's room owner is the house.
        Assert.True(Player.WaitFor(() => TestGame.Part(g.Show(), "gamers_0").Contains("ownerImg <owner>"), 10), g.Show());
        Assert.DoesNotContain("ownerImg", TestGame.Part(g.Show(), "currentUser"));
        lock (g.Server.Gate) Assert.Equal("Nhà cái", g.User(Lan).Room.Owner.DisplayName);
    }
}
