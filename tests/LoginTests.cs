// The login scene (Main_2, login.cs): each job run from the start as a player runs it, against the server
// stand-in in this process.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Login tests share the "game" collection with the lobby tests, so none of them runs in parallel.
/// </summary>
[Collection("game")]
public class LoginTests
{
    /// <summary>
    /// The path of the shared message popup. Btn_1 and Btn_2 are its buttons.
    /// </summary>
    const string Popup = "UIHelper/currentCanvas/PopupMessage(Clone)/";

    [Fact]
    public void StartShowsLoginPanelHotlineAndVersion()
    {
        using var g = new TestGame().Start();
        var screen = g.WaitFor("Hotline: 1900 0000");
        Assert.Contains("btn_login [button]", screen);
        // The version label is gameName followed by Application.version, which is 1.0 in these
        // tests.
        Assert.Contains("version \"" + Global._G.gameName + "1.0\"", screen);
    }

    [Fact]
    public void StartWithServerDownOffersRetry()
    {
        using var g = new TestGame();
        // The server is stopped before Start, so the first connection fails. The retry popup shows
        // without the login panel.
        g.Server.Stop();
        g.Start();
        g.WaitFor("Kết nối internet của bạn gặp sự cố");
        Assert.DoesNotContain("Hotline", g.Show());
        // A second server starts on the same ports from the same data file. Btn_1 retries against
        // it, and finally stops it.
        var again = GameServer.Server.Start(g.Server.TcpPort, g.Server.HttpPort, g.Server.DataFile);
        try
        {
            g.Click(Popup + "Btn_1");
            Assert.Contains("btn_login [button]", g.WaitFor("Hotline: 1900 0000"));
        }
        finally { again.Stop(); }
    }

    [Fact]
    public void StartWithTooOldVersionAsksToUpdate()
    {
        // 0.9 is below the required version, so the update popup shows. Its Btn_2 opens the
        // download URL.
        Application.version = "0.9";
        try
        {
            using var g = new TestGame().Start();
            g.WaitFor("CẬP NHẬT");
            var opened = g.Run("click " + Popup + "Btn_2") + g.Run("wait 1");
            Assert.Contains("OpenURL https://download.game.example/", opened);
            // 1.1 is past the required 1.0.8, with a config listing more versions under review than required ones
            Application.version = "1.1";
            using var g2 = new TestGame();
            g2.Server.Stop();
            var file = Path.Combine(g2.DataDir, "data.json");
            // The edit applies to a copy of the data file. If the quoted fragment does not match
            // exactly, Replace changes nothing.
            File.WriteAllText(file, File.ReadAllText(g2.Server.DataFile).Replace("[ \"1.0.9\" ], \"under_review_versions\": [ \"1.0\" ]", "[ \"1.0.9\", \"2.0\" ], \"under_review_versions\": [ \"1.0.8\" ]"));
            var server = GameServer.Server.Start(g2.Server.TcpPort, g2.Server.HttpPort, file);
            // Player.Quit ends the first game before g2 starts against the edited server.
            Player.Quit();
            try { Assert.DoesNotContain("CẬP NHẬT", g2.Start().WaitFor("version \"" + Global._G.gameName + "1.1\"")); }
            finally { server.Stop(); }
        }
        finally { Application.version = "1.0"; }
    }

    [Fact]
    public void RegisterLogsTheNewAccountIn()
    {
        using var g = new TestGame().Start();
        g.WaitFor("Hotline: ");
        g.Click("Canvas/loginGroup/btn_register");
        g.WaitFor("textRegUsername");
        Register(g, "newbie77", "pass77", "pass77");
        g.WaitFor("Bạn đã đăng ký thành công tài khoản newbie77");
        lock (g.Server.Gate) Assert.NotNull(g.Server.FindUser("newbie77"));
        g.Click(Popup + "Btn_1");
        var lobby = g.WaitFor("displayName \"newbie77\"");
        Assert.Equal("List_game_Portable", SceneManager.GetActiveScene().name);
        Assert.Contains("userId \"ID: ", lobby);
        // The saved username is the one the next start uses.
        Assert.Equal("newbie77", PlayerPrefs.GetString("username")); // the next start logs it in
    }

    [Fact]
    public void RegisterRefusesShortNameAndDifferentPasswords()
    {
        using var g = new TestGame();
        // the API token request fails on the network, at start and at the tap: the player is told so
        HttpURL.API_INITIALIZE = "http://127.0.0.1:1/api/game/initialize";
        try
        {
            g.Start();
            g.WaitFor("Hotline: ");
            g.Click("Canvas/loginGroup/btn_register");
            g.WaitFor("textRegUsername");
            Register(g, "newbie88", "pass77", "pass77");
            g.WaitFor("Kết nối thất bại, vui lòng thử lại");
        }
        finally { HttpURL.API_INITIALIZE = g.Settings.HttpUrl + "initialize"; }
        Register(g, "ab", "pass77", "pass77");
        // "ab" has two letters, under the minimum of four.
        g.WaitFor("Tên đăng nhập chỉ bao gồm 4 đến 25 kí tự");
        Register(g, "newbie88", "pass77", "pass78");
        g.WaitFor("Mật khẩu và nhập lại mật khẩu phải giống nhau");
        // Neither newbie88 attempt may have created an account.
        lock (g.Server.Gate) Assert.Null(g.Server.FindUser("newbie88"));
    }

    // Fills the register form and taps its button.
    static void Register(TestGame g, string user, string password, string again)
    {
        g.Type("Canvas/registerGroup/textRegUsername", user);
        g.Type("Canvas/registerGroup/textRegPassword", password);
        g.Type("Canvas/registerGroup/textRegRepassword", again);
        // The three fields are typed in order before the register button is tapped.
        g.Click("Canvas/registerGroup/btn_registerM");
    }

    [Fact]
    public void LogInWithPasswordOpensTheLobby()
    {
        using var g = new TestGame().Start();
        g.LogIn("lan123", "lan123");
        var screen = g.WaitFor("displayName \"Lan Xinh\"");
        Assert.Contains("userId \"ID: 100002\"", screen);
        Assert.Contains("gold \"250.000\"", screen);
        Assert.Contains("koin \"1.5", screen);
    }

    [Fact]
    public void LogInRefusesWrongPasswordAndEmptyFields()
    {
        using var g = new TestGame().Start();
        g.WaitFor("Hotline: ");
        g.Click("Canvas/loginGroup/btn_login");
        // Tapping login with empty fields must leave the player in Main_2 one second later.
        g.Run("wait 1");
        Assert.Equal("Main_2", SceneManager.GetActiveScene().name);
        g.LogIn("lan123", "wrong1");
        g.WaitFor("Đăng nhập thất bại, kiểm tra lại thông tin và thử lại (1)");
        Assert.Equal("Main_2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SavedLoginLogsInOnNextStart()
    {
        using var g = new TestGame().Start();
        g.LogIn("hung88", "hung88");
        g.WaitFor("displayName \"Hùng Cao Thủ\"");
        Assert.DoesNotContain("hung88", PlayerPrefs.GetString("password")); // not kept as plain text
        // Quitting and starting the same TestGame again reuses its saved prefs, so the next start
        // logs in on its own.
        Player.Quit();
        g.Start();
        g.WaitFor("Đang tự động đăng nhập");
        g.WaitFor("displayName \"Hùng Cao Thủ\"");
    }

    [Fact]
    public void QuickPlayLogsInAsTheDevice()
    {
        using var g = new TestGame().Start();
        g.WaitFor("Hotline: ");
        g.Click("Canvas/loginGroup/btn_quickplay");
        var lobby = g.WaitFor("displayName \"Khách ");
        GameServer.User u;
        // Single requires exactly one server user with this device id. None, or more than one,
        // throws.
        lock (g.Server.Gate) u = g.Server.Users.Values.Single(x => x.DeviceId == SystemInfo.deviceUniqueIdentifier);
        Assert.Contains("userId \"ID: " + u.Id + "\"", lobby);
    }

    [Fact]
    public void FacebookLoginOpensTheLobby()
    {
        // These variables supply the Facebook identity. The finally clears them so
        // FacebookLoginWithoutIdentityToasts sees none.
        Environment.SetEnvironmentVariable("FB_USER_ID", "fb7001234");
        Environment.SetEnvironmentVariable("FB_TOKEN", "token-7001");
        try
        {
            using var g = new TestGame().Start();
            g.WaitFor("Hotline: ");
            g.Click("Canvas/loginGroup/btn_facebook");
            g.WaitFor("displayName \"FB 1234\"");
            lock (g.Server.Gate) Assert.Contains(g.Server.Users.Values, u => u.FacebookId == "fb7001234");
        }
        finally
        {
            Environment.SetEnvironmentVariable("FB_USER_ID", null);
            Environment.SetEnvironmentVariable("FB_TOKEN", null);
        }
    }

    [Fact]
    public void FacebookLoginWithoutIdentityToasts()
    {
        using var g = new TestGame().Start();
        g.WaitFor("Hotline: ");
        g.Click("Canvas/loginGroup/btn_facebook");
        g.WaitFor("Không thể đăng nhập vào facebook");
        Assert.Equal("Main_2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ForgotPasswordSendsItBySms()
    {
        using var g = new TestGame().Start();
        g.WaitFor("Hotline: ");
        g.Click("Canvas/loginGroup/btn_forgotPassword");
        g.WaitFor("textAccount");
        g.Type("Canvas/forgotPassword/textAccount", "lan123");
        g.Type("Canvas/forgotPassword/textMobile", "0912");
        g.Click("Canvas/forgotPassword/btnSend");
        // "0912" is refused. The ten-digit number is accepted, and the SMS to it must name the
        // account.
        g.WaitFor("Số điện thoại không hợp lệ");
        g.Type("Canvas/forgotPassword/textMobile", "0912345678");
        g.Click("Canvas/forgotPassword/btnSend");
        g.WaitFor("Gửi yêu cầu thành công");
        // The SentSms list is locked on itself, not on Gate.
        lock (g.Server.SentSms) Assert.Contains(g.Server.SentSms, m => m.mobile == "0912345678" && m.text.Contains("lan123"));
    }

    [Fact]
    public void LosingTheServerReturnsToLogin()
    {
        // The keep-alive and recovery limits are static. They are saved here and restored in
        // finally.
        int keepAlives = WarpConfig.pendingKeepAliveIntervalsLimit, recovery = WarpConfig.recoveryInterval;
        try
        {
            using var g = new TestGame().Start();
            g.LogIn("lan123", "lan123");
            g.WaitFor("displayName \"Lan Xinh\"");
            // the client's limits, shortened: one unanswered keep-alive, then two recovery tries
            WarpConfig.pendingKeepAliveIntervalsLimit = 0;
            WarpConfig.recoveryInterval = 1;
            g.Server.Stop();
            // The second argument gives each wait a longer limit (10 s, then 15 s) to cover the
            // recovery tries.
            g.WaitFor("Mất kết nối tới máy chủ, đang thử lại", 10);
            g.WaitFor("Kết nối internet của bạn gặp sự cố", 15);
            Assert.Contains("Quá thời gian kết nối, Vui lòng đăng nhập lại", g.Show());
            Assert.Equal("Main_2", SceneManager.GetActiveScene().name);
        }
        finally
        {
            WarpConfig.pendingKeepAliveIntervalsLimit = keepAlives;
            WarpConfig.recoveryInterval = recovery;
        }
    }
}
