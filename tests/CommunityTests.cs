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
}
