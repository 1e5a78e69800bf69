/*
 * Checks how SplitTesting picks a group. It uses the defaults fetched at Setup, or, with
 * DataCollection on, it registers an id once and asks the server for each test.
 */
using ZenlaLor.Models;

namespace ZenlaLor.Tests;

public class SplitTestingTests : LauncherTest
{
    [Fact]
    public void DefaultGroupWinsAndNothingElseIsAskedWithCollectionOff()
    {
        using var Server = new TestServer();
        // Every other request fails with 500, so the test passes only if Setup fetched nothing but
        // the defaults.
        Server.Respond = Path => Path == "api/data/groups" ? (200, "[{\"Test\":\"MainMenu\",\"Name\":\"NewControls\"}]") : (500, "");

        SplitTesting.Setup().Wait();
        var Default = SplitTesting.GetGroup("MainMenu").Result;
        var Other = SplitTesting.GetGroup("SettingsMenu").Result;

        Assert.Equal(GroupType.General, Default.Type);
        Assert.Equal("NewControls", Default.Name);
        Assert.Equal(GroupType.NotFound, Other.Type);
        // One request in all: SettingsMenu, which is not a default, is answered NotFound without
        // asking the server.
        Assert.Single(Server.Requests);
    }

    [Fact]
    public void WithCollectionOnTheIdIsRegisteredOnceAndTheServerGivesTheGroup()
    {
        using var Server = new TestServer();
        Server.Respond = Path => Path switch
        {
            "api/data/groups" => (200, "[]"),
            "api/data/self" => (200, "{\"Success\":true,\"Identify\":\"id-1\"}"),
            "api/data/group?Test=LogoColor" => (200, "{\"DataCollectionId\":\"id-1\",\"Type\":1,\"Test\":\"LogoColor\",\"Name\":\"Green\"}"),
            _ => (204, "")
        };
        Config.SetBool("DataCollection", true);

        SplitTesting.Setup().Wait();
        // The second Setup finds DataCollectionId stored and does not register again, as the
        // single api/data/self request below shows.
        SplitTesting.Setup().Wait();
        var Group = SplitTesting.GetGroup("LogoColor").Result;
        var None = SplitTesting.GetGroup("MainMenu").Result;

        Assert.Equal("id-1", Config.GetString("DataCollectionId"));
        Assert.Single(Server.Requests, A => A.Path == "api/data/self");
        // The 204 for MainMenu comes back as NotFound, and that last request still carried the
        // stored id.
        Assert.Equal("id-1", Server.Requests.Last().Headers["DataCollectionId"]);
        Assert.Equal("Green", Group.Name);
        Assert.Equal(GroupType.NotFound, None.Type);
    }
}
