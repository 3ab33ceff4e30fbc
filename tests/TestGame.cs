// Test helper: a game-server stand-in in this process on free loopback ports, and the host's player
// started against it with a fresh data folder. Tests drive it with the host's own commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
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

    public void Dispose()
    {
        Player.Quit();
        Server.Stop();
    }
}
