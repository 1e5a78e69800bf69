/*
 * Checks Config against the settings file itself. Each test inherits a cleared file from
 * LauncherTest, so the first reads see nothing set.
 */
namespace ZenlaLor.Tests;

public class ConfigTests : LauncherTest
{
    static readonly string DataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/EpicQuest/";

    [Fact]
    public void SettingsAreKeptAndReadBack()
    {
        Assert.Equal("", Config.GetString("NeverSet"));
        Assert.False(Config.GetBool("NeverSet"));

        Config.SetString("DataPath", "C:\\Games");
        // The second set replaces the first, since SetString removes every entry of that name
        // before adding the new one.
        Config.SetString("DataPath", "D:\\Games");
        Config.SetBool("LightMode", true);
        Config.SetString("ShowEmojis", "true");

        Assert.Equal("D:\\Games", Config.GetString("DataPath"));
        Assert.True(Config.GetBool("LightMode"));
        // Only the stored text "True" reads as true.
        Assert.False(Config.GetBool("ShowEmojis"));
    }

    [Fact]
    public void UpdateRewritesAnOlderLaunchersSaveData()
    {
        // CRLF line endings, as an older launcher wrote them: Read splits on '\n' and trims the
        // trailing '\r' from each value.
        File.WriteAllText(DataPath + "Settings.json", "FirstRun:True\r\nDataPath:C:\\Games\\EQ\r\nGameMode:vr\r\n");
        Assert.Contains("FirstRun:True", Config.ReadBase());

        Config.Update();

        // After Update the file starts with '[', so later reads take the JSON path.
        Assert.DoesNotContain("FirstRun:True", Config.ReadBase());
        Assert.True(Config.GetBool("FirstRun"));
        Assert.Equal("C:\\Games\\EQ", Config.GetString("DataPath"));
        Assert.Equal("vr", Config.GetString("GameMode"));
    }

    [Fact]
    public void ClearForgetsEveryValue()
    {
        Config.SetBool("FirstRun", true);

        Config.Clear();

        Assert.False(Config.GetBool("FirstRun"));
        Assert.Equal("", Config.GetString("CurrentColor"));
    }

    [Fact]
    public void SetupMakesWhatTheLauncherReadsOnlyWhenMissing()
    {
        Directory.Delete(DataPath, true);

        // Settings.json comes back as an empty list, so a read of any name falls to "".
        Config.Setup();
        Assert.Equal("[]", File.ReadAllText(DataPath + "LocalBuilds.json"));
        Assert.True(Directory.Exists(DataPath + "Temp"));
        Assert.Equal("", Config.GetString("DataPath"));

        Config.SetString("DataPath", "kept");
        File.WriteAllText(DataPath + "LocalBuilds.json", "[{}]");
        // This second Setup finds both files present and leaves their content alone.
        Config.Setup();
        Assert.Equal("kept", Config.GetString("DataPath"));
        Assert.Equal("[{}]", File.ReadAllText(DataPath + "LocalBuilds.json"));
    }
}
