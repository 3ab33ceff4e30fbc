using Xunit;

[Collection("game")]
public class LoginTests
{
    [Fact]
    public void LogInWithPasswordOpensTheLobby()
    {
        using var g = new TestGame().Start();
        g.WaitFor("Hotline: ");
        g.Type("Canvas/loginGroup/textLoginUsername", "lan123");
        g.Type("Canvas/loginGroup/textLoginPassword", "lan123");
        g.Click("Canvas/loginGroup/btn_login");
        var screen = g.WaitFor("Lan Xinh");
        Assert.Contains("100002", screen);
    }
}
