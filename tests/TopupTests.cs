using System;
using System.IO;
using Xunit;
using Xunit.Abstractions;

[Collection("game")]
public class TopupTests
{
    readonly ITestOutputHelper log;
    public TopupTests(ITestOutputHelper log) { this.log = log; }

    [Fact]
    public void Scratch()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"), "{\"int\":{\"timeLogin\":1,\"saveLogin\":1,\"loginType\":1},\"string\":{\"username\":\"lan123\",\"password\":\"lan123\"}}");
        using var g = new TestGame(null, dir).Start();
        g.WaitFor("Lan Xinh");
        TemplateWarpClient._wc.GetType();
        g.Click("Canvas/botGroup/btnTopup");
        var old = TemplateWarpClient._wc.onGetKoinExchangeDone;
        TemplateWarpClient._wc.onGetKoinExchangeDone = (st, d) => { log.WriteLine("KOIN " + st + " " + (d?.value?.Count)); try { old(st, d); } catch (Exception e) { log.WriteLine(e.ToString()); } };
        g.Run("click Canvas/popup_topup(Clone)/tabGroup/tabs_0");
        g.Run("wait 3");
        log.WriteLine(g.Show());
        lock (Host.Player.Errors) log.WriteLine(string.Join("\n", Host.Player.Errors));
    }
}
