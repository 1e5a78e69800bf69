/*
 * Runs the launcher against a local TestServer and drives its start screens by key presses,
 * checking that each run reaches its ending step and exits within ten seconds. Settings stored
 * through Config before LauncherRun starts are read by the launcher process, and Server.Respond
 * picks each answer by request path.
 */
namespace ZenlaLor.Tests;

/// <summary>
/// The launcher's start, through LauncherRun. Each test leads it to a step that ends it (a blocked
/// startup, or a started build), which ends it only when each earlier screen handed on once.
/// </summary>
public class StartTests : LauncherTest
{
    /// <summary>
    /// A config answer that refuses startup and leads to the blocked screen.
    /// </summary>
    const string Blocked = "{\"AllowStartup\":false,\"StartupError\":\"Closed\"}";

    [Fact]
    public void ConsentAskedAgainForAnotherKeyGoesOnOnce()
    {
        using var Server = new TestServer();
        Server.Respond = Path => Path.StartsWith("api/launcher/config") ? (200, Blocked) : (204, "");
        using var Launcher = new LauncherRun("--Server", Server.Url);

        Launcher.Press('x', "Are you okay with");
        // 'x' is not an accepted answer, so the question is written a second time before 'n' is
        // taken.
        Launcher.Press('n', "Are you okay with", 2);
        Launcher.Press(' ', "Launcher startup blocked!");

        Assert.True(Launcher.Ends());
        // The repeated question must not send the config request a second time.
        Assert.Single(Server.Requests, A => A.Path.StartsWith("api/launcher/config"));
    }

    [Fact]
    public void InsecureModeRetriesTheServerArgumentOverHttp()
    {
        using var Server = new TestServer();
        Server.Respond = Path => Path.StartsWith("api/launcher/config") ? (200, Blocked) : (204, "");
        Config.SetBool("SeenDataCollection", true);
        // An https address fails against the plain-http listener, which brings up the
        // insecure-mode offer.
        using var Launcher = new LauncherRun("--Server", Server.Url.Replace("http://", "https://"));

        Launcher.Press('i', "Press [I] for Insecure mode");
        Launcher.Press(' ', "Launcher startup blocked!");

        Assert.True(Launcher.Ends());
    }

    [Fact]
    public void AcknowledgedAlertLeadsToOneMainMenu()
    {
        using var Server = new TestServer();
        Server.Respond = Path => Path.StartsWith("api/launcher/config") ? (200, "{\"AllowStartup\":true}")
            : Path == "api/alert/current" ? (200, "{\"AlertId\":5,\"Message\":\"Hello\"}")
            : Path == "launcher/versions" ? (200, "[{\"Manifest\":\"L1\",\"Local\":true,\"LocalPath\":\"/bin/true\"}]")
            : (204, "");
        Config.SetBool("SeenDataCollection", true);
        Config.SetBool("FirstRun", true);
        // L1 matches the local build that launcher/versions serves, whose LocalPath /bin/true
        // exits at once.
        Config.SetString("GameVersion", "L1");
        Config.SetString("GameMode", "screen");
        using var Launcher = new LauncherRun("--Server", Server.Url);

        Launcher.Press('\r', "press [ENTER] to acknowledge");
        // Starting the build ends the session that the acknowledgement began.
        Launcher.Press('1', "Would you like to");

        Assert.True(Launcher.Ends());
        // The stored name is AlertSeen followed by the alert's id, 5 here.
        Assert.True(Config.GetBool("AlertSeen5"));
    }
}
