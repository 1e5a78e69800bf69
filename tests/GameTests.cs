/*
 * Runs the download and start paths against a test server and a temporary game folder. The
 * constructor points DataPath at a fresh folder and selects build M1, so the patch comes from
 * cdn/zips/patchM1.zip and is unpacked under DataPath/M1.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Text;

namespace ZenlaLor.Tests;

public class GameTests : LauncherTest
{
    /// <summary>
    /// A new GUID folder for each test instance, so the files of one test never meet another's.
    /// </summary>
    readonly string DataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public GameTests()
    {
        Directory.CreateDirectory(DataPath + "/Temp");
        Config.SetString("DataPath", DataPath);
        Config.SetString("GameVersion", "M1");
    }

    [Fact]
    public void PatchIsDownloadedAndExtractedOverTheBuild()
    {
        using var Server = new TestServer();
        Server.Respond = Path => Path == "cdn/zips/patchM1.zip" ? (200, Patch("patched")) : (404, "");
        Directory.CreateDirectory(DataPath + "/M1/BepInEx");
        File.WriteAllText(DataPath + "/M1/BepInEx/patch.cfg", "old");

        GameDownload.DownloadPatch();

        Assert.Equal("", GameDownload.ErrorString);
        Assert.Equal("patched", File.ReadAllText(DataPath + "/M1/BepInEx/patch.cfg"));
    }

    [Fact]
    public void SelectedServerBuildIsPatchedThenStartsOnceInItsFolderInTheChosenMode()
    {
        using var Server = new TestServer();
        // Any path besides the patch gets a JSON list with one entry, Manifest M1 and Executable
        // game.sh.
        Server.Respond = Path => Path == "cdn/zips/patchM1.zip" ? (200, Patch("patched")) : (200, "[{\"Manifest\":\"M1\",\"Executable\":\"game.sh\"}]");
        Config.SetString("GameExe", "game.sh");
        Config.SetString("GameMode", "screen");
        Directory.CreateDirectory(DataPath + "/M1");
        // The script appends its working folder and its arguments to ran.txt, so the file shows
        // where, how and how often it was started.
        File.WriteAllText(DataPath + "/M1/game.sh", "#!/bin/sh\necho \"$(pwd) $*\" >> ran.txt\n");
        Process.Start("chmod", "+x " + DataPath + "/M1/game.sh").WaitForExit();

        GameStart.StartSelectedBuild();

        // Polls for up to 5 seconds (50 × 100 ms) for the first start.
        for (var I = 0; I < 50 && !File.Exists(DataPath + "/M1/ran.txt"); I++)
            Thread.Sleep(100);
        // A second start would have written its line by now.
        Thread.Sleep(1000);
        // One line only: the script was started once, in DataPath/M1, with +forcemode:screen taken
        // from the GameMode setting.
        Assert.Equal(DataPath + "/M1 +forcemode:screen\n", File.ReadAllText(DataPath + "/M1/ran.txt"));
    }

    /// <summary>
    /// A patch holding BepInEx/patch.cfg, as the test server sends it.
    /// </summary>
    static string Patch(string Text)
    {
        var Zip = new MemoryStream();
        using (var Archive = new ZipArchive(Zip, ZipArchiveMode.Create, true))
        using (var Writer = new StreamWriter(Archive.CreateEntry("BepInEx/patch.cfg").Open()))
            Writer.Write(Text);
        // Latin-1 maps each byte to one char, so TestServer's Latin-1 encoding turns the string
        // back into the same zip bytes.
        return Encoding.GetEncoding("ISO-8859-1").GetString(Zip.ToArray());
    }
}
