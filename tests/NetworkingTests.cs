/*
 * Drives Networking.Get and Post against TestServer, checking the cache, the handling of 204, the
 * login and collection headers taken from Config, and the form field that posts carry.
 */
using System.Reflection;
using ZenlaLor.Models;

namespace ZenlaLor.Tests;

public class NetworkingTests : LauncherTest
{
    [Fact]
    public void CachedGetIsServedFromCacheForTenMinutes()
    {
        using var Server = new TestServer();
        var Count = 0;
        // Each answer carries a higher AlertId, so a value of 1 proves a cached answer and 2 a
        // fresh one.
        Server.Respond = Path => (200, "{\"AlertId\":" + ++Count + "}");
        // A GUID in the URL keeps out cache entries from earlier tests, since the cache is static.
        var Url = "api/alert/" + Guid.NewGuid();

        Assert.Equal(1, Networking.Get<CurrentAlert>(Url, true).Result.AlertId);
        Assert.Equal(1, Networking.Get<CurrentAlert>(Url, true).Result.AlertId);
        Assert.Single(Server.Requests);

        // Ten minutes old is a miss, and the new answer replaces the entry.
        var Cache = (List<CachedRequest>)typeof(Networking).GetField("CachedRequests", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // Reaches the private static CachedRequests list by reflection and backdates the one entry
        // for Url.
        Cache.Single(A => A.URL == Url).LastUpdate = DateTime.Now.AddMinutes(-10);
        Assert.Equal(2, Networking.Get<CurrentAlert>(Url, true).Result.AlertId);
        Assert.Equal(2, Networking.Get<CurrentAlert>(Url, true).Result.AlertId);
        // Only one more request was made: the refreshed entry answers the fourth Get.
        Assert.Equal(2, Server.Requests.Count);
    }

    [Fact]
    public void NoContentGivesDefaultAndIsNotCached()
    {
        using var Server = new TestServer();
        var Url = "api/community/random/" + Guid.NewGuid();

        // TestServer answers 204 unless told otherwise, so both calls get the default: null for a
        // class, 0 for int.
        Assert.Null(Networking.Get<CommunityPost>(Url, true).Result);
        Assert.Equal(0, Networking.Get<int>(Url, true).Result);
        // Two requests for the same URL show that the 204 was not cached.
        Assert.Equal(2, Server.Requests.Count);
    }

    [Fact]
    public void LoginAndCollectionHeadersAreSentOnlyWhenSet()
    {
        using var Server = new TestServer();

        // This first request runs before either setting exists, so it must carry neither header.
        Networking.Get<CommunityProfile>("api/community/profile/x").Wait();
        Config.SetString("EQCommunityLoginIdentifier", "login-1");
        Config.SetString("DataCollectionId", "collection-1");
        Networking.Get<CommunityProfile>("api/community/profile/x").Wait();
        Networking.Post<CommunityProfile>("api/community/profile/emoji", "x").Wait();

        Assert.Null(Server.Requests[0].Headers["EqProfileLogin"]);
        Assert.Null(Server.Requests[0].Headers["DataCollectionId"]);
        foreach (var Request in Server.Requests.Skip(1))
        {
            Assert.Equal("login-1", Request.Headers["EqProfileLogin"]);
            Assert.Equal("collection-1", Request.Headers["DataCollectionId"]);
        }
    }

    [Fact]
    public void PostsSendTheirFormFieldAndReadTheAnswer()
    {
        using var Server = new TestServer();
        Server.Respond = Path => (200, "{\"Success\":true,\"Item\":{\"MessageId\":\"m1\"}}");

        var Sent = Networking.Post<CommunitySuccessResponse<CommunityMessage>>("api/community/message/send/p1", "Hello there").Result;
        // A prepared form is sent as it is, under the field name it already has.
        var Form = new MultipartFormDataContent { { new StringContent("{\"ThemeName\":\"Dark\"}"), "Theme" } };
        Networking.Post<CommunitySuccessResponse<LauncherTheme>>("api/themes/create", Form).Wait();

        Assert.Equal("m1", Sent.Item.MessageId);
        Assert.Equal("api/community/message/send/p1", Server.Requests[0].Path);
        // A string body goes out as a form field named Content.
        Assert.Contains("name=Content", Server.Requests[0].Body);
        Assert.Contains("Hello there", Server.Requests[0].Body);
        Assert.Contains("name=Theme", Server.Requests[1].Body);
        Assert.Contains("{\"ThemeName\":\"Dark\"}", Server.Requests[1].Body);
    }
}
