/*
 * Runs a console game launcher: Main loads local settings, reads command-line switches, adjusts
 * TLS protocols, asks one-time consent questions and then checks the server's launcher config and
 * current alert before showing the main menu. Settings persist through Config, and the server base
 * address lives in Networking.ApiUrl; both are shared by every screen. Screens return to the menu
 * by calling Main again, which reruns the whole startup sequence, so every check above the menu is
 * repeated on each return. Helper screens pass an empty argument array, so switches given at
 * launch only survive retries that pass args on.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Text.Json;
using System.Windows.Forms;
using ZenlaLor.Models;

namespace ZenlaLor;


class Program
{
    /// <summary>
    /// A single-threaded apartment is needed for the Windows Forms clipboard call in
    /// DownloadManually.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
        // Reset on every pass through Main, so network error logging stays on only while
        // --LogNetworkError is still among the args handed to this call.
        Statics.LogNetworkError = false;

        // The ??= keeps any address set by an earlier --Server argument or by the insecure-mode
        // switch, so only the first call installs the default.
        Networking.ApiUrl ??= "https://download.launcher.example/";

        // Setup must run before any Config read below, including the LightMode check.
        Config.Setup();
        if (Config.GetBool("LightMode"))
            Console.BackgroundColor = ConsoleColor.White;
        else
            Console.BackgroundColor = ConsoleColor.Black;

        // Red is the banner colour; the banner branch further down restores it after writing
        // alerts.
        Console.ForegroundColor = ConsoleColor.Red; //for the banner
        Console.OutputEncoding = Encoding.UTF8;
        Console.CursorVisible = false;
        Console.Title = "EpicQuest Launcher!";
        // Set only by --ForceStart so that Main stops before drawing the menu.
        bool startQuick = false;
        Console.Clear();
        UiTools.WriteTitle();

        bool doTls = true;
        bool defaultSP = false;

        // A switch that needs a value is ignored when it is the last argument. When --Server
        // appears twice, the later one wins, e.g. "--Server a --Server b" leaves b.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--LogNetworkError")
                Statics.LogNetworkError = true;
            if (args[i] == "--Server" && i + 1 < args.Length)
                Networking.ApiUrl = args[i + 1];
            if (args[i] == "--NoTLS")
                doTls = false;
            if (args[i] == "--DefaultSecurity")
                defaultSP = true;
        }

        if (doTls)
        {
            // The |= adds these protocols to whatever is already enabled instead of replacing the
            // set; --NoTLS skips this and leaves the process setting as it was.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
        }
        if (defaultSP)
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.SystemDefault;
        }

        //Do emojis thing at the start of V8 launcher
        if (!Config.GetBool("SetEmojiSetting"))
        {
            // SetEmojiSetting records that the default was applied, so a later choice to turn
            // ShowEmojis off is not overwritten on the next start.
            Config.SetBool("SetEmojiSetting", true);
            Config.SetBool("ShowEmojis", true);
        }

        //Do Data collection consent at the start of V8 launcher
        if (!Config.GetBool("SeenDataCollection"))
        {
            Console.Clear();
            UiTools.WriteTitle();

            Console.WriteLine("Are you okay with EpicQuest launcher storing some data collection about you and your usage serverside? If you agree, you might get access to new features early!");
            Console.WriteLine();

            EQCommunity.WriteControls(new()
            {
                { "y", "Yeah! ✅ " },
                { "n", "Nope! ❌ " }
            });

            // Y or N stores the answer and marks the prompt as seen; any other key reruns Main,
            // and because SeenDataCollection is still unset the question appears again.
            ConsoleKeyInfo Key = UiTools.InputBox();
            switch (Key.Key)
            {
                case ConsoleKey.Y:
                    Config.SetBool("DataCollection", true);
                    Config.SetBool("SeenDataCollection", true);
                    break;
                case ConsoleKey.N:
                    Config.SetBool("DataCollection", false);
                    Config.SetBool("SeenDataCollection", true);
                    break;
                default:
                    Main(args);
                    return;
            }
        }

        Console.WriteLine("Loading...");
        // Blocks until split-testing setup finishes; the menu later asks it for the "MainMenu"
        // group.
        SplitTesting.Setup().Wait();

        string? banner = null;

        try
        {
            // The launcher version is sent as a query value, and the reply can block startup.
            // Because .Result is used, a network or parse failure surfaces as an exception and
            // lands in the catch below.
            var launcherConfig = Networking.Get<LauncherConfig>("api/launcher/config?V=" + Statics.Version, true).Result;
            if (!launcherConfig.AllowStartup)
            {
                Console.Clear();
                UiTools.WriteTitle();

                EQCommunity.WriteDivider();
                Console.WriteLine(launcherConfig.StartupError);
                Console.WriteLine("Launcher startup blocked! Press any key to close...");
                EQCommunity.WriteDivider();

                UiTools.InputBox();
                // Ends this call; every recursive Main call in this class returns right after the
                // inner call, so the program then closes.
                return;
            }

            if (launcherConfig.BannerMessage != null)
            {
                banner = launcherConfig.BannerMessage;
            }
        }
        catch (Exception ex)
        {
            Console.Clear();
            UiTools.WriteTitle();
            Console.WriteLine("Server connection failed with code nap. Press [I] for Insecure mode, or any other key to retry");
            if (Statics.LogNetworkError)
                Console.WriteLine(ex);

            var key = UiTools.InputBox();
            if (key.Key == ConsoleKey.I)
            {
                Networking.ApiUrl = Networking.ApiUrl.Replace("https://", "http://");
                // A --Server argument is read again by the retry.
                args = Array.ConvertAll(args, A => A.Replace("https://", "http://"));
            }

            Main(args);

            return;
        }

        // Finds the old save format by searching the raw config text. After Config.Update converts
        // it, Main reruns so the remaining checks read the converted data.
        if (Config.ReadBase().Contains("FirstRun:True"))
        {
            Console.Clear();
            UiTools.WriteTitle();
            Console.WriteLine("WARNING!");
            Console.WriteLine();
            Console.WriteLine("====================================================");
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine("Your EpicQuest launcher save data is OUTDATED! Press any key to update it [this WILL break all old launcher versions!]");
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine("====================================================");
            Console.WriteLine();
            Console.WriteLine("press any key to acknowledge");
            UiTools.InputBox();

            Config.Update();
            Main(args);

            return;
        }

        if (string.IsNullOrEmpty(Config.GetString("DataPath")))
        {
            // The default data folder is the roaming application-data folder plus "\EpicQuest";
            // the backslash joins assume Windows paths.
            Config.SetString("DataPath", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EpicQuest");
        }

        //Current Alert System (shows latest alert if you havent seen it yet)
        try
        {
            // Alerts are keyed by AlertId, so each alert is shown once at startup until
            // acknowledged. Enter stores the seen flag before restarting; other keys restart
            // without it, so the same alert comes back.
            var data = Networking.Get<CurrentAlert>("api/alert/current", true).Result;

            if (!Config.GetBool("AlertSeen" + data.AlertId))
            {
                Console.Clear();
                UiTools.WriteTitle();
                StringTools.WriteEmojiLine("New alert! 🚨");
                Console.WriteLine();
                EQCommunity.WriteContent(data.Message);
                Console.WriteLine();
                Console.WriteLine("press [ENTER] to acknowledge");

                var key = UiTools.InputBox();
                if (key.Key == ConsoleKey.Enter)
                {
                    Config.SetBool("AlertSeen" + data.AlertId, true);
                    Main(args);
                }
                else
                {
                    Main(args);
                }
                return;
            }
        }
        catch
        {
            Console.WriteLine("[FAILED TO GET CURRENT ALERT, code box]");
        }


        Console.Clear();
        UiTools.WriteTitle();
        Console.WriteLine("Welcome to the EpicQuest Launcher [BETA]!");
        Console.WriteLine();


        // On a first run the quiz replaces the menu: whether it succeeds or throws, this call then
        // ends without reaching the menu code below.
        if (!Config.GetBool("FirstRun")) //yes FirstRun means FirstRun has not occured
        {
            Console.WriteLine("It looks like this is your first time in EpicQuest Launcher [BETA]! (the new version)");
            Console.WriteLine("We just need you to choose some options (you can always change these later!)");
            Console.WriteLine();
            Console.WriteLine("Press any key to begin...");

            Console.ReadKey();
            try
            {
                Setup.FirstRunQuiz();
            }
            catch
            {
                Console.Clear();
                UiTools.WriteTitle();
                Console.WriteLine("Error during setup! Press any key to close...");
                Console.ReadKey();
            }
        }
        else
        {
            Console.Clear();
            UiTools.WriteTitle();
            Console.WriteLine("[Loading...]");
            // Holds server text verbatim; it falls back to a placeholder when no build API is set
            // or the request fails.
            string playerCount = "0";
            try
            {
                var currentApiPath = Config.GetString("ApiPath");
                if (!string.IsNullOrEmpty(currentApiPath))
                {
                    // Player count comes from the selected build's own API base in ApiPath, not
                    // from Networking.ApiUrl.
                    playerCount = Networking.Get(currentApiPath, "api/players/count").Result;
                }
                else
                {
                    playerCount = "[NOT AVAILABLE]";
                }
            }
            catch
            {
                Console.WriteLine("[Couldn't get Player Count for the selected build!]");
                playerCount = "[NOT AVAILABLE]";
            }

            Console.Clear();
            UiTools.WriteTitle();

            if (!string.IsNullOrEmpty(banner))
            {
                UiTools.WriteAlert(EQCommunity.GetDivider());
                UiTools.WriteAlert(banner);
                UiTools.WriteAlert(EQCommunity.GetDivider());

                Console.ForegroundColor = ConsoleColor.Red;
            }

            string ActiveGameVersionFriendlyName = Config.GetString("GameVersionFriendlyName");
            // Only the exact text "1" gets the singular wording; "0", any other count and the
            // placeholder use the plural.
            if (playerCount == "1")
            {
                Console.WriteLine($"Welcome to the EpicQuest Launcher V{Statics.Version}! \nThere is {playerCount} player online on game V: {ActiveGameVersionFriendlyName}");
            }
            else
            {
                Console.WriteLine($"Welcome to the EpicQuest Launcher V{Statics.Version}! \nThere are {playerCount} players online on game V: {ActiveGameVersionFriendlyName}");
            }

            #region ProgramArgs
            Console.WriteLine();

            // A second pass over args reads the switches that only apply once the menu is
            // reachable. --GameMode is written to Config, so it stays in effect on later launches.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--GameMode" && i + 1 < args.Length)
                {
                    Config.SetString("GameMode", args[i + 1]);
                }
                if (args[i] == "--ForceStart")
                {
                    // Starts the build straight away and sets startQuick, which skips the menu.
                    GameStart.StartSelectedBuild();
                    startQuick = true;
                }
            }
            if (startQuick)
                return;

            #endregion

            #region Controls

            //get Split Testing Controls
            var currentGroup = SplitTesting.GetGroup("MainMenu").Result;
            // A missing group falls back to the old layout. A group with any other name prints no
            // option list, but a key is still read below.
            if (currentGroup.Type == GroupType.NotFound)
                OldControls(ActiveGameVersionFriendlyName);
            else if (currentGroup.Name == "NewControls")
                NewControls();
            else if (currentGroup.Name == "OldControls")
                OldControls(ActiveGameVersionFriendlyName);


            #endregion

            // The switch uses KeyChar rather than Key, so the number row and the number pad both
            // give '1' to '8'. Any other character reruns Main with the same args.
            ConsoleKeyInfo Key = UiTools.InputBox();

            switch (Key.KeyChar)
            {
                case '1':
                    GameStart.StartSelectedBuild();
                    return;
                case '2':
                    Setup.FirstRunQuiz();
                    return;
                case '3':
                    Setup.Settings();
                    return;
                case '4':
                    GameStart.PatchDownload();
                    return;
                case '5':
                    EQCommunity.ShowCommunityHome();
                    return;
                case '6':
                    ShowCurrentAlert();
                    return;
                case '7':
                    OpenCurrentBuildFolder();
                    return;
                case '8':
                    SendFeedback();
                    return;
                default:
                    Main(args);
                    return;
            }
        }
    }

    /// <summary>
    /// Sending is only allowed with the DataCollection consent given at startup. Every path ends by
    /// returning to the menu through Main with no arguments.
    /// </summary>
    private static void SendFeedback()
    {
        Console.Clear();
        UiTools.WriteTitle();
        if (!Config.GetBool("DataCollection"))
        {
            Console.WriteLine("Send feedback from here is only available with Data Collection enabled!");
            Console.WriteLine("[Alternatively, you can send feedback from eq community menu]");
            Console.WriteLine("\nPress any key to go back");
            UiTools.InputBox();

            Main([]);
            return;
        }

        Console.WriteLine("Please enter your feedback message, then press [ENTER] when done!");
        EQCommunity.WriteDivider();
        Console.WriteLine("\n\n\n\n\n\n");
        EQCommunity.WriteDivider();
        // If each divider takes one line, the cursor moves back up past the divider and the seven
        // lines of blank space, landing on the first blank line, so the typed text appears between
        // the dividers.
        Console.CursorTop -= 8;
        string message = Console.ReadLine();

        Console.Clear();
        UiTools.WriteTitle();
        Console.WriteLine("Loading...");
        try
        {
            // The message goes in a URL query, escaped with Uri.EscapeDataString. A null from
            // ReadLine, such as at the end of redirected input, is sent as an empty string.
            var resp = Networking.Get<CommunitySuccessResponse<string>>("api/data/feedback?Message=" + Uri.EscapeDataString(message ?? ""), false).Result;
            if (!resp.Success)
            {
                Console.Clear();
                UiTools.WriteTitle();
                Console.WriteLine("Failed to send feedback! " + resp.Error);
                Console.WriteLine("[Press any key to go back.]");
                UiTools.InputBox();

                Main([]);
                return;
            }

            Console.Clear();
            UiTools.WriteTitle();
            Console.WriteLine("Success! " + resp.Item);
            Console.WriteLine("[Press any key to go back.]");
            UiTools.InputBox();

            Main([]);
        }
        catch
        {
            Console.Clear();
            UiTools.WriteTitle();
            Console.WriteLine("Failed to send feedback! code: Ears");
            Console.WriteLine("[Press any key to go back.]");
            UiTools.InputBox();

            Main([]);
        }
    }

    /// <summary>
    /// Prints the numbered list that the key switch in Main dispatches on, with the active
    /// version's friendly name inside option 1.
    /// </summary>
    private static void OldControls(string Version)
    {
        Console.WriteLine();
        StringTools.WriteEmojiLine($"Would you like to");
        StringTools.WriteEmojiLine($"1: Start rec room {Version} 🎉");
        StringTools.WriteEmojiLine("2: Change selected game version 🔗");
        StringTools.WriteEmojiLine("3: Change other settings ⚙");
        StringTools.WriteEmojiLine("4: Reinstall patch and start 📉");
        StringTools.WriteEmojiLine("5: Community! [|=3] 😸 ");
        StringTools.WriteEmojiLine("6: View current alert 🚨");
        StringTools.WriteEmojiLine("7: Open current build folder 📂");
        StringTools.WriteEmojiLine("8: Give feedback 📋");
    }
    /// <summary>
    /// Same eight choices and key numbers as OldControls, drawn in the control layout used by the
    /// consent prompt.
    /// </summary>
    private static void NewControls()
    {
        Console.WriteLine("Would you like to:");
        EQCommunity.WriteControls(new()
        {
            { "1", "Start Game 🎉 " },
            { "2", "Change version 🔗 " },
            { "3", "Change settings ⚙ " },
            { "4", "Reinstall patch 📉 " },
            { "5", "Community! [|=3] 😸 " },
            { "6", "View alert 🚨 " },
            { "7", "Open build folder 📂 " },
            { "8", "Give feedback 📋 " }
        });
    }

    /// <summary>
    /// Builds DataPath\GameVersion and opens it in Explorer with a trailing backslash, then returns
    /// to the menu at once without waiting for Explorer.
    /// </summary>
    private static void OpenCurrentBuildFolder()
    {
        string ActiveGameVersion = Config.GetString("GameVersion");
        string activeGameVersionFolder = Config.GetString("DataPath") + "\\" + ActiveGameVersion;

        Process.Start("explorer.exe", activeGameVersionFolder + "\\");
        Main([]);
    }

    /// <summary>
    /// Unlike the startup check, this shows the current alert even when it was already seen. Enter
    /// marks it seen, so the startup check will not show it again; any other key leaves the flag
    /// unchanged.
    /// </summary>
    private static void ShowCurrentAlert()
    {
        try
        {
            var data = Networking.Get<CurrentAlert>("api/alert/current", false).Result;

            Console.Clear();
            UiTools.WriteTitle();

            Console.WriteLine("Current alert:");
            Console.WriteLine();
            EQCommunity.WriteContent(data.Message);
            Console.WriteLine();
            Console.WriteLine("press [ENTER] to acknowledge");

            var key = UiTools.InputBox();
            if (key.Key == ConsoleKey.Enter)
            {
                Config.SetBool("AlertSeen" + data.AlertId, true);
                Main([]);
            }
            else
            {
                Main([]);
            }
        }
        catch
        {
            Console.Clear();
            UiTools.WriteTitle();
            Console.WriteLine("Failed to get current alert, code box");
            Console.WriteLine();
            Console.WriteLine("Press any key to return");
            Console.ReadKey();
            Main([]);
        }
    }

    /// <summary>
    /// Offers automatic or manual download of the build. Option 'i' opens the tool's page in the
    /// default browser, and unknown keys show this prompt again by calling the method recursively.
    /// </summary>
    internal static void AskForAutoDownload()
    {
        Console.Clear();
        UiTools.WriteTitle();

        Console.WriteLine("would you like this launcher to auto download the build for you? \n(using DepotDownloader, you will need to input your steam login for this)\n");
        Console.WriteLine("Credits to DepotDownloader: https://github.com/SteamRE/DepotDownloader \n");
        Console.WriteLine("or would you like to manually download it (instructions will be provided)\n");
        Console.WriteLine("y | Press 'y' for the launcher to help download the build\nn | press 'n' if you want to download it manually\ni | press 'i' for more info on DepotDownloader");
        ConsoleKeyInfo Key = UiTools.InputBox();
        // Short pause after the key press before the next screen replaces this one.
        Thread.Sleep(250);
        switch (Key.Key)
        {
            case ConsoleKey.Y:
                GameDownload.DownloadAutomatically();
                break;
            case ConsoleKey.N:
                DownloadManually();
                break;
            case ConsoleKey.I:
                Process.Start(new ProcessStartInfo("https://github.com/SteamRE/DepotDownloader") { UseShellExecute = true });
                AskForAutoDownload();
                break;
            default:
                AskForAutoDownload();
                break;
        }
    }

    /// <summary>
    /// Each recursive call starts over from the top, so the username is asked again whenever this
    /// screen is redrawn, for example after copying the command.
    /// </summary>
    public static void DownloadManually()
    {
        Console.Clear();
        var ActiveGameVersion = Config.GetString("GameVersion");
        var datapath = Config.GetString("DataPath") + "\\";
        Console.WriteLine("What's your steam username?");
        string username = Console.ReadLine();
        Console.Clear();
        Console.WriteLine("To download the build yourself outside of this launcher, these are some steps that should work.\n");
        Console.WriteLine("1| Download DepotDownloader from https://github.com/SteamRE/DepotDownloader/releases/tag/DepotDownloader_2.5.0 (url may be different with newer versions of DepotDownloader!)\n");
        Console.WriteLine("2| Extract the DepotDownloader .zip file\n");
        Console.WriteLine("3| Open a command prompt in the folder with the DepotDownloader dll\n(you can do this by typing 'cmd.exe' into the path bar in your file explorer)\n");
        // The command text here and the clipboard text below are built separately from the same
        // values; change both together.
        Console.WriteLine($"4| type (or copy) 'dotnet DepotDownloader.dll -app 471710 -depot 471711 -manifest {ActiveGameVersion} -dir {datapath}{ActiveGameVersion} -username {username}'");
        Console.WriteLine("make sure to replace {your steam username} with your steam username\n");
        Console.WriteLine("5| find your rec room exe file in the subfolders DepotDownloader made\n");
        Console.WriteLine("6| copy ALL of the files in the folder with Recroom.exe into the folder with the epic quest launcher's exe\n");
        Console.WriteLine("7| Press '⏎' or 'enter' to go to the next step\n");
        Console.WriteLine("⏎ | Press '⏎' or 'enter' once you have downloaded the build\nd | press 'd' to open the DepotDownloader download page linked above\nc | press 'c' to copy the dotnet command to your clipboard ");
        ConsoleKeyInfo Key = UiTools.InputBox();
        Thread.Sleep(250);
        switch (Key.Key)
        {
            case ConsoleKey.Enter:
                // Enter means the build is in place, so the patch step runs next.
                GameDownload.DownloadPatch();
                break;
            case ConsoleKey.C:
                // Clipboard.SetText relies on the thread being single-threaded apartment, which
                // the STAThread attribute on Main provides.
                System.Windows.Forms.Clipboard.SetText($"dotnet DepotDownloader.dll -app 471710 -depot 471711 -manifest {ActiveGameVersion} -dir {datapath}{ActiveGameVersion} -username {username}");
                Console.WriteLine("Text copied to clipboard!");
                Thread.Sleep(250);
                DownloadManually();
                break;
            case ConsoleKey.D:
                Process.Start(new ProcessStartInfo("https://github.com/SteamRE/DepotDownloader/releases/tag/DepotDownloader_2.5.0") { UseShellExecute = true });
                break;
            default:
                DownloadManually();
                break;

        }
    }
}
