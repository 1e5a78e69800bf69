namespace ZenlaLor.Tests;

public class CommunityTests : LauncherTest
{
    [Fact]
    public void LookupsTheServerHasNothingForGiveThePlaceholders()
    {
        using var Server = new TestServer();
        Server.Respond = Path => Path.StartsWith("api/community/profile/") ? (500, "") : (204, "");

        Assert.Equal("error", EQCommunity.GetLogin(Guid.NewGuid().ToString()).Result.ProfileId);
        Assert.Equal("InvalidUser", EQCommunity.GetProfile("p1").Result.Username);
        Assert.Equal("", EQCommunity.GetRandomPost().Result.CommunityPostId);
        Assert.Equal("", EQCommunity.GetPost(Guid.NewGuid().ToString()).Result.CommunityPostId);
    }

    [Fact]
    public void LoginGivesTheProfileOfTheStoredIdentifier()
    {
        using var Server = new TestServer();
        Server.Respond = Path => Path == "api/community/login/id-7" ? (200, "{\"ProfileId\":\"p7\",\"Username\":\"fox\"}") : (204, "");

        var Profile = EQCommunity.GetLogin("id-7").Result;

        Assert.Equal("p7", Profile.ProfileId);
        Assert.Equal("fox", Profile.Username);
    }

    [Fact]
    public void BoxedTextWrapsWholeAt72CharactersARow()
    {
        // ./test.sh runs the tests on an 80-column terminal; without one the box has no width.
        Assert.Equal(80, Console.WindowWidth);
        var Text = string.Concat(Enumerable.Range(0, 75).Select(A => "w" + A.ToString("000")));
        var Out = ConsoleOutput.Of(() => EQCommunity.WriteContent(Text));

        // The rows follow each other on the line below the top border and the empty line; the
        // terminal wraps them.
        var Rows = Out.Split('\n')[2].Substring(4).TrimEnd('│', ' ').Split(new[] { "   ││   " }, StringSplitOptions.None);
        Assert.Equal(Enumerable.Range(0, 5).Select(A => Text.Substring(A * 72, Math.Min(72, Text.Length - A * 72))), Rows);
    }
}
