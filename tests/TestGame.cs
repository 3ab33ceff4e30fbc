// Test helper: a game-server stand-in in this process on free loopback ports, and the host's player
// started against it with a fresh data folder. Tests drive it with the host's own commands; the steps several
// test files share are here too: logging in, opening a game's lobby cell, another player on a bare connection,
// the server's users and draws, and parts of the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Host;
using Xunit;

[CollectionDefinition("game", DisableParallelization = true)]
public class GameCollection { }

public sealed class TestGame : IDisposable
{
    public readonly GameServer.Server Server;
    public readonly string DataDir;

    public TestGame(Dictionary<string, string> serverSettings = null, string dataDir = null)
    {
        Server = GameServer.Server.Start(0, 0, Path.Combine(AppContext.BaseDirectory, "data.json"), serverSettings);
        DataDir = dataDir ?? NewDataDir();
    }

    // A new data folder; with the PlayerPrefs a former start left (JSON as the host saves them) when given.
    public static string NewDataDir(string playerPrefs = null)
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        if (playerPrefs != null) File.WriteAllText(Path.Combine(dir, "playerprefs.json"), playerPrefs);
        return dir;
    }

    public Settings Settings => new Settings
    {
        GamePort = Server.TcpPort,
        HttpUrl = "http://127.0.0.1:" + Server.HttpPort + "/api/game/",
        HostMap = "ipinfo.io=127.0.0.1:" + Server.HttpPort,
        DataDir = DataDir,
    };

    // Starts the game as a player opens it: a fresh process's statics, then the first scene.
    public TestGame Start()
    {
        ResetStatics();
        Player.Start(Settings);
        return this;
    }

    public static void ResetStatics()
    {
        foreach (var (type, field) in new[] { (typeof(Global), "_global"), (typeof(WarpChannel), "_channel"), (typeof(_PopupMessage), "curDetail") })
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
        // and no tween of the last game still to run (a spin's delayed calls would spin again)
        DG.Tweening.DOTween.KillAll();
    }

    public string Run(string command) => Player.Run(command);

    public string Show() => Player.Run("show");

    // Runs frames until `show` holds the text; fails the test with the screen when it does not.
    public string WaitFor(string text, float seconds = 15)
    {
        if (!Player.WaitForText(text, seconds))
            Assert.Fail("'" + text + "' did not show within " + seconds + " s. Screen:\n" + Show());
        return Show();
    }

    public void Click(string path) => Expect(Run("click " + path));
    public void Type(string path, string text) => Expect(Run("type " + path + " " + text));

    static void Expect(string output)
    {
        if (output.Contains("ERROR") || output.Contains("EXCEPTION")) Assert.Fail(output);
    }

    // Waits for the login scene, types the user and password and taps btn_login (the caller waits for what follows).
    public void LogIn(string user = "lan123", string password = "lan123")
    {
        WaitFor("Hotline: ");
        Type("Canvas/loginGroup/textLoginUsername", user);
        Type("Canvas/loginGroup/textLoginPassword", password);
        Click("Canvas/loginGroup/btn_login");
    }

    // Taps a game's cell in the lobby, found by its `<icon_lobby_N>` line once that shows.
    public void OpenLobbyCell(int lobbyId)
    {
        var icon = "<icon_lobby_" + lobbyId + ">";
        var line = WaitFor(icon).Split('\n').First(l => l.Contains(icon));
        Click("Canvas/lobbyGroup/lobbyContent/" + line.Trim().Split(" [button]")[0]);
    }

    // Koin the server pays a user for the first login of the day: today's amount in the days_login of the seed it loaded.
    public long LoginBonus
    {
        get
        {
            lock (Server.Gate)
            {
                var days = Server.Data.promotion.days_login.days;
                return DateTime.Today.Day <= days.Count ? days[DateTime.Today.Day - 1].amount : 0;
            }
        }
    }

    // A user as the server holds it (looked up under its lock).
    public GameServer.User User(int id) { lock (Server.Gate) return Server.Users[id]; }

    // From now on the server draws from `random` (a test's scripted draws).
    public void SetServerRandom(Random random)
    {
        lock (Server.Gate) typeof(GameServer.Server).GetField("Rng").SetValue(Server, random);
    }

    // Another player logged in from elsewhere on a bare connection; runs frames until the server has them online.
    public TcpClient ConnectOtherPlayer(int userId, string user, string password)
    {
        var tcp = new TcpClient("127.0.0.1", Server.TcpPort);
        Send(tcp, GameServer.Req.Login, 0, LoginJson(user, password));
        Assert.True(Player.WaitFor(() => { lock (Server.Gate) return Server.Users[userId].Online; }, 5));
        return tcp;
    }

    // The body of a password login request.
    public static string LoginJson(string user, string password) =>
        "{\"username\":\"" + user + "\",\"password\":\"" + password + "\",\"loginType\":1}";

    // Writes one request frame as TemplateWarpClient does: the json as a MessagePack string under the request header.
    public static void Send(TcpClient tcp, int type, int session, string json)
    {
        var text = Encoding.UTF8.GetBytes(json);
        var payload = (text.Length < 256 ? new byte[] { 0xd9, (byte)text.Length } : new byte[] { 0xda, (byte)(text.Length >> 8), (byte)text.Length })
            .Concat(text).ToArray();
        var header = new byte[] { 0, (byte)type }.Concat(BitConverter.GetBytes(session).Reverse())
            .Concat(new byte[] { 0, 0, 0, 0, 0, 3 }).Concat(BitConverter.GetBytes(payload.Length).Reverse());
        var frame = header.Concat(payload).ToArray();
        tcp.GetStream().Write(frame, 0, frame.Length);
    }

    // The lines `show` prints of the first object whose name starts with `name` and of its children ("" if none).
    public static string Part(string screen, string name)
    {
        var lines = screen.Split('\n');
        int i = Array.FindIndex(lines, l => l.TrimStart().StartsWith(name));
        if (i < 0) return "";
        int indent = lines[i].Length - lines[i].TrimStart().Length;
        var sb = new StringBuilder(lines[i]).Append('\n');
        for (int j = i + 1; j < lines.Length && lines[j].Length - lines[j].TrimStart().Length > indent; j++) sb.Append(lines[j]).Append('\n');
        return sb.ToString();
    }

    public void Dispose()
    {
        Player.Quit();
        Server.Stop();
    }
}
