// Stand-in for the launcher's server, which can't be had here. It is no part of the launcher: it
// keeps everything in memory and answers each request the launcher makes from the seed file (what
// a server operator would set) and from what earlier requests put in.
// Run: dotnet StubServer.dll --urls http://127.0.0.1:PORT --seed FILE
using System.Text.Json;
using ZenlaLor.Models;

// Serves the launcher's HTTP API from in-memory lists. Middleware lets one request through at a
// time. Fixed answers come straight from the deserialized seed. Community, message and theme
// actions find their caller by matching the EqProfileLogin header against the logins that
// /register hands out. Found turns a missing item into a 204. Fail answers 200 with Success false,
// so a refusal never arrives as an HTTP error.
var Builder = WebApplication.CreateBuilder(args);
// The launcher reads PascalCase names, exactly as its models are written.
Builder.Services.ConfigureHttpJsonOptions(A => A.SerializerOptions.PropertyNamingPolicy = null);
var App = Builder.Build();

var SeedFile = Path.GetFullPath(App.Configuration["seed"] ?? "seed.json");
var Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(SeedFile));
var Cdn = Path.Combine(Path.GetDirectoryName(SeedFile), Seed.Cdn);

var Profiles = new List<CommunityProfile>();
var Logins = new List<CommunityLogin>();
var Posts = new List<CommunityPost>();
var Likes = new HashSet<(string Post, string Profile)>();
var Messages = new List<CommunityMessage>();
var Themes = new List<LauncherTheme>();
var Feedback = new List<string>();

// One request at a time, so the lists above need no further locking.
var Gate = new SemaphoreSlim(1);
App.Use(async (Context, Next) =>
{
    await Gate.WaitAsync();
    try { await Next(); } finally { Gate.Release(); }
});

string NewId() => Guid.NewGuid().ToString("N");
IResult Found(object Item) => Item == null ? Results.NoContent() : Results.Ok(Item);
IResult Done<T>(T Item) => Results.Ok(new CommunitySuccessResponse<T> { Success = true, Item = Item });
// A refusal leaves Item out, so a reader of any Item type gets its default and shows Error.
IResult Fail(string Error) => Results.Ok(new { Success = false, Error });
CommunityProfile Profile(string Id) => Profiles.FirstOrDefault(A => A.ProfileId == Id);
CommunityPost Post(string Id) => Posts.FirstOrDefault(A => A.CommunityPostId == Id);
CommunityMessage Message(string Id) => Messages.FirstOrDefault(A => A.MessageId == Id);
// The caller is the profile whose LoginIdentifier the EqProfileLogin header holds.
CommunityProfile Caller(HttpRequest Request) =>
    Profile(Logins.FirstOrDefault(A => A.LoginIdentifier == Request.Headers["EqProfileLogin"].ToString())?.Profile);
async Task<string> Field(HttpRequest Request, string Name) => (await Request.ReadFormAsync())[Name].ToString();
List<T> Page<T>(IEnumerable<T> Items, int Skip) => Items.Skip(Skip).Take(9).ToList();

App.MapGet("/api/launcher/config", () => Seed.LauncherConfig);
App.MapGet("/api/alert/current", () => Found(Seed.Alert));
App.MapGet("/api/error/codes", () => Seed.ErrorCodes);
App.MapGet("/game/api/players/count", () => Seed.PlayersOnline.ToString());
App.MapGet("/cdn/{**FilePath}", (string FilePath) =>
    File.Exists(Path.Combine(Cdn, FilePath)) ? Results.File(Path.Combine(Cdn, FilePath)) : Results.NotFound());
App.MapGet("/launcher/versions", (HttpRequest Request) =>
{
    // An ApiServerURL without a scheme is a path on this stand-in.
    foreach (var Version in Seed.Versions.Where(A => !string.IsNullOrEmpty(A.ApiServerURL) && !A.ApiServerURL.Contains("://")))
        Version.ApiServerURL = $"{Request.Scheme}://{Request.Host}/{Version.ApiServerURL}";
    return Seed.Versions;
});

App.MapGet("/api/data/groups", () => Seed.DefaultGroups);
App.MapGet("/api/data/self", () => new DataCollectionRegister { Success = true, Identify = NewId() });
App.MapGet("/api/data/group", (string Test, HttpRequest Request) => Seed.Groups.TryGetValue(Test, out var Name)
    ? Results.Ok(new SplitTestGroup { DataCollectionId = Request.Headers["DataCollectionId"].ToString(), Type = GroupType.General, Test = Test, Name = Name })
    : Results.NoContent());
App.MapGet("/api/data/feedback", (string Message) =>
{
    if (string.IsNullOrWhiteSpace(Message))
        return Fail("Your feedback is empty!");
    Feedback.Add(Message);
    return Done($"Thanks! That was feedback number {Feedback.Count}.");
});

var Community = App.MapGroup("/api/community");
Community.MapGet("/config", () => Seed.Community);
Community.MapGet("/register/{Name}", (string Name) =>
{
    if (Profiles.Any(A => A.Username.Equals(Name, StringComparison.OrdinalIgnoreCase)))
        return Fail("That username is taken!");
    var New = new CommunityProfile { ProfileId = NewId(), Username = Name, Bio = "", IsAdmin = Seed.Admins.Contains(Name) };
    var Login = new CommunityLogin { LoginIdentifier = NewId(), Profile = New.ProfileId };
    Profiles.Add(New);
    Logins.Add(Login);
    return Done(Login);
});
Community.MapGet("/login/{Id}", (string Id) => Found(Profile(Logins.FirstOrDefault(A => A.LoginIdentifier == Id)?.Profile)));

Community.MapGet("/profile/{Id}", (string Id) => Found(Profile(Id)));
Community.MapGet("/profile/search", (string q, int skip) =>
    Page(Profiles.Where(A => A.Username.Contains(q ?? "", StringComparison.OrdinalIgnoreCase)), skip));
IResult Edit(HttpRequest Request, Action<CommunityProfile> Change)
{
    var Me = Caller(Request);
    if (Me == null)
        return Fail("You're not logged in!");
    Change(Me);
    return Done(Me);
}
Community.MapGet("/profile/bio", (string bio, HttpRequest Request) => Edit(Request, A => A.Bio = bio));
Community.MapGet("/profile/pronouns", (string pronouns, HttpRequest Request) => Edit(Request, A => A.Pronouns = pronouns));
Community.MapGet("/profile/messages", (bool allow, HttpRequest Request) => Edit(Request, A => A.AllowDirectMessages = allow));
Community.MapPost("/profile/emoji", async (HttpRequest Request) =>
{
    var Emoji = await Field(Request, "Content");
    return Edit(Request, A => A.Emoji = Emoji);
});
IResult Moderate(HttpRequest Request, string Id, Action<CommunityProfile> Change)
{
    var Me = Caller(Request);
    if (Me == null || !(Me.IsAdmin || Me.IsModerator))
        return Fail("Only admins and moderators can do that!");
    var Target = Profile(Id);
    if (Target == null)
        return Fail("That profile wasn't found!");
    Change(Target);
    return Done(Target);
}
Community.MapGet("/profile/ban/{Id}", (string Id, bool banned, HttpRequest Request) => Moderate(Request, Id, A => A.IsWriteBanned = banned));
Community.MapGet("/profile/mod/{Id}", (string Id, bool moderator, HttpRequest Request) => Moderate(Request, Id, A => A.IsModerator = moderator));

Community.MapGet("/post", (string Title, string Content, HttpRequest Request) =>
{
    var Me = Caller(Request);
    if (Me == null)
        return Fail("You're not logged in!");
    if (!Seed.Community.AllowPosting)
        return Fail("Posting is currently disabled!");
    if (Me.IsWriteBanned)
        return Fail("You are banned from posting!");
    if (string.IsNullOrWhiteSpace(Title))
        return Fail("Your post needs a title!");
    var New = new CommunityPost { CommunityPostId = NewId(), CreatorId = Me.ProfileId, Title = Title, Content = Content ?? "", PostDate = DateTime.Now };
    Posts.Add(New);
    return Done(New);
});
Community.MapGet("/{Id?}", (string Id) => Found(Post(Id)));
Community.MapGet("/random/today", () =>
    Found(Posts.Where(A => A.PostDate.Date == DateTime.Today).OrderBy(A => Random.Shared.Next()).FirstOrDefault()));
Community.MapGet("/top", () => Posts.OrderByDescending(A => A.LikeCount).Take(9).ToList());
Community.MapGet("/posts/search", (string q, int skip) => Page(Posts
    .Where(A => A.Title.Contains(q ?? "", StringComparison.OrdinalIgnoreCase) || A.Content.Contains(q ?? "", StringComparison.OrdinalIgnoreCase))
    .OrderByDescending(A => A.PostDate), skip));
Community.MapGet("/posts/by/{Id}", (string Id, int skip) => Page(Posts.Where(A => A.CreatorId == Id).OrderByDescending(A => A.PostDate), skip));
Community.MapGet("/post/liked", (string PostId, HttpRequest Request) => Likes.Contains((PostId, Caller(Request)?.ProfileId)));
Community.MapGet("/post/like/toggle", (string PostId, HttpRequest Request) =>
{
    var Me = Caller(Request);
    var Liked = Post(PostId);
    if (Me == null || Liked == null)
        return Fail("That post wasn't found!");
    var Now = Likes.Add((PostId, Me.ProfileId));
    if (!Now)
        Likes.Remove((PostId, Me.ProfileId));
    Liked.LikeCount += Now ? 1 : -1;
    return Done(Now);
});
Community.MapGet("/post/delete", (string PostId, HttpRequest Request) =>
{
    var Me = Caller(Request);
    var Old = Post(PostId);
    if (Old == null || Me == null || !(Me.ProfileId == Old.CreatorId || Me.IsAdmin))
        return Fail("You can't delete that post!");
    Posts.Remove(Old);
    return Done(true);
});

IResult Send(CommunityProfile From, string To, string Content, string FromPost = null, string FromMessage = null)
{
    if (From == null)
        return Fail("You're not logged in!");
    var New = new CommunityMessage
    {
        MessageId = NewId(), From = From.ProfileId, To = To, FromPost = FromPost, FromMessage = FromMessage,
        CanReply = FromPost == null, SentTime = DateTime.Now, Content = Content
    };
    Messages.Add(New);
    return Done(New);
}
Community.MapPost("/comment/create/{PostId}", async (string PostId, HttpRequest Request) =>
    Post(PostId) == null ? Fail("That post wasn't found!") : Send(Caller(Request), Post(PostId).CreatorId, await Field(Request, "Content"), FromPost: PostId));
Community.MapGet("/comments/post/{PostId}", (string PostId, int skip, int take) =>
    Messages.Where(A => A.FromPost == PostId).Skip(skip).Take(take).ToList());
Community.MapGet("/comments/count/{PostId}", (string PostId) => Messages.Count(A => A.FromPost == PostId));
Community.MapPost("/message/send/{Id}", async (string Id, HttpRequest Request) =>
    Profile(Id)?.AllowDirectMessages != true ? Fail("That profile doesn't take direct messages!") : Send(Caller(Request), Id, await Field(Request, "Content")));
Community.MapPost("/message/reply/{Id}", async (string Id, HttpRequest Request) =>
    Message(Id) == null ? Fail("That message wasn't found!") : Send(Caller(Request), Message(Id).From, await Field(Request, "Content"), FromMessage: Id));
Community.MapGet("/message/{Id}", (string Id) => Found(Message(Id)));
Community.MapGet("/message/read/{Id}", (string Id) =>
{
    var Read = Message(Id);
    if (Read == null)
        return Fail("That message wasn't found!");
    Read.Read = true;
    return Done(Read);
});
Community.MapGet("/message/{Id}/delete", (string Id, HttpRequest Request) =>
{
    var Me = Caller(Request);
    var Old = Message(Id);
    if (Old == null || Me == null || !(Me.ProfileId == Old.From || Me.ProfileId == Old.To || Me.IsAdmin))
        return Fail("You can't delete that message!");
    Messages.Remove(Old);
    return Done(Id);
});
Community.MapGet("/notifications/me", (int? Skip, int? Take, HttpRequest Request) =>
{
    var Me = Caller(Request)?.ProfileId;
    var Mine = Messages.Where(A => Me != null && A.To == Me).OrderByDescending(A => A.SentTime);
    return Skip == null || Take == null ? Mine.ToList() : Mine.Skip(Skip.Value).Take(Take.Value).ToList();
});

App.MapPost("/api/themes/create", async (HttpRequest Request) =>
{
    var Me = Caller(Request);
    if (Me == null)
        return Fail("You need to be logged in to EQ Community to create a theme!");
    var New = JsonSerializer.Deserialize<LauncherTheme>(await Field(Request, "Theme"));
    New.ThemeId = NewId();
    New.Creator = Me.ProfileId;
    New.UpdatedAt = DateTime.Now;
    Themes.Add(New);
    return Done(New);
});
App.MapGet("/api/themes/latest", () => Themes.OrderByDescending(A => A.UpdatedAt).ToList());
App.MapGet("/api/themes/{Id}", (string Id) => Found(Themes.FirstOrDefault(A => A.ThemeId == Id)));

App.Run();

/// <summary>
/// What a server operator would set; read from the seed file at start.
/// </summary>
class Seed
{
    public LauncherConfig LauncherConfig { get; set; }
    public CurrentAlert Alert { get; set; }
    public List<DefaultGroup> DefaultGroups { get; set; } = new();
    public Dictionary<string, string> Groups { get; set; } = new();
    public List<GameVersion> Versions { get; set; } = new();
    public Dictionary<string, string> ErrorCodes { get; set; } = new();
    public int PlayersOnline { get; set; }
    public CommunityConfig Community { get; set; }
    public List<string> Admins { get; set; } = new();
    public string Cdn { get; set; } = "cdn";
}
