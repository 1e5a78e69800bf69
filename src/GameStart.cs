/*
 * Launches the game build chosen in config. Build entries come from a local JSON list and an
 * online list, are filtered by the configured GameVersion manifest, and, when several match, are
 * narrowed by a keypress. A non-local build runs from DataPath\<manifest> after checks that it
 * exists and is patched. A local build runs from its own LocalPath, with an optional server
 * executable started first. Both launches pass the GameMode setting, asking for it when unset, and
 * most failures show a message and re-enter Program.Main.
 */
using ZenlaLor.Models;
using System.Diagnostics;
using System.Text.Json;

namespace ZenlaLor
{
    static class GameStart
    {
        public static void StartSelectedBuild()
        {
            Console.Clear(); UiTools.WriteTitle();
            Console.WriteLine("Loading...");
            // The local list is LocalBuilds.json in a folder under the user's roaming application
            // data folder. This read sits outside any try, so a missing file throws here before
            // the online fetch.
            string S = File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EpicQuest\\" + "LocalBuilds.json");

            List<GameVersion>? LocalBuilds = JsonSerializer.Deserialize<List<GameVersion>>(S);
            List<GameVersion> OnlineBuilds = new List<GameVersion>();

            try
            {
                // Blocks on the request through .Result. Any failure, network errors included, is
                // caught below and sends the user back to Program.Main.
                OnlineBuilds = Networking.Get<List<GameVersion>>("launcher/versions", true).Result;
            }
            catch
            {
                Console.Clear();
                UiTools.WriteTitle();
                Console.WriteLine("Failed to download Game Version data! Press any key to restart...");
                Console.ReadKey();
                Program.Main([]);
                return;
            }

            // Local entries are appended after the online ones, so online builds come first in the
            // numbered menu below.
            OnlineBuilds.AddRange(LocalBuilds);

            string VersionManifest = Config.GetString("GameVersion");
            string DataPath = Config.GetString("DataPath");

            // Matching is on the exact Manifest string, so an online and a local entry sharing a
            // manifest both count and bring up the choice menu.
            List<GameVersion> Valid = OnlineBuilds.Where(A => A.Manifest == VersionManifest).ToList();
            GameVersion SelectedVersion = new GameVersion();
            if (Valid.Count == 0)
            {
                Console.Clear();
                UiTools.WriteTitle();
                Console.WriteLine("The game version you currently have selected is not available! press any key to restart...");
                Console.ReadKey();
                Program.Main([]);
                return;
            }
            else if (Valid.Count == 1)
            {
                SelectedVersion = Valid[0];
            }
            else
            {
                Console.Clear();
                UiTools.WriteTitle();
                Console.WriteLine("It looks like there's multiple of this one! :p Please select the one you want");
                Console.WriteLine();
                Console.WriteLine("=========================================");
                Console.WriteLine();
                for (int I = 0; I < Valid.Count; I++)
                {
                    Console.WriteLine((I + 1) + ": " + Valid[I].FriendlyName + "\n" + Valid[I].Description + "\n");
                }
                Console.WriteLine();
                Console.WriteLine("=========================================");
                ConsoleKeyInfo K = UiTools.InputBox();
                try
                {
                    // Only one key is read, so usable choices are 1 to 9. Pressing 2 parses to 2
                    // and picks Valid[1]. A non-digit, 0, or a number past the list throws and
                    // lands in the catch.
                    int Num = int.Parse(K.KeyChar + "");
                    SelectedVersion = Valid[Num - 1];
                }
                catch
                {
                    Console.Clear();
                    UiTools.WriteTitle();
                    Console.WriteLine("Invalid! press any key to restart... :p");
                    Console.ReadKey();
                    Program.Main([]);
                    return;
                }
            }

            // Non-local builds are expected at DataPath\<manifest>\<GameExe>. A missing folder or
            // executable calls Program.AskForAutoDownload, after which the checks below still run.
            if (!SelectedVersion.Local)
            {
                if (!Directory.Exists(DataPath + "\\" + VersionManifest))
                    Program.AskForAutoDownload();

                string GameExeName = Config.GetString("GameExe");
                if (!File.Exists(DataPath + "\\" + VersionManifest + "\\" + GameExeName))
                    Program.AskForAutoDownload();

                // Either folder is taken as proof the patch is in place. Only when both are absent
                // is the patch fetched.
                if (!Directory.Exists(DataPath + "\\" + VersionManifest + "\\" + "Mods") && !Directory.Exists(DataPath + "\\" + VersionManifest + "\\" + "BepInEx"))
                {
                    // PatchDownload starts the patched build itself.
                    PatchDownload();
                    return;
                }
                string GM = Config.GetString("GameMode");
                if (string.IsNullOrEmpty(GM))
                {
                    GameModeChoice();
                    GM = Config.GetString("GameMode");
                }


                // For GameMode vr the argument is +forcemode:vr. The working directory is set to
                // the build folder rather than the launcher's own.
                Process.Start(new ProcessStartInfo(DataPath + "\\" + VersionManifest + "\\" + GameExeName, "+forcemode:" + GM)
                {
                    WorkingDirectory = DataPath + "\\" + VersionManifest,
                    UseShellExecute = true
                });

            }
            else
            {
                if (!File.Exists(SelectedVersion.LocalPath))
                {
                    Console.Clear();
                    UiTools.WriteTitle();
                    Console.WriteLine("The game EXE no (longer?) exists! press any key to restart...");
                    Console.ReadKey();
                    Program.Main([]);
                    return;
                }
                // ServerEXE is optional. When it is null or empty, both this check and the server
                // launch below are skipped.
                if (!string.IsNullOrEmpty(SelectedVersion.ServerEXE))
                    if (!File.Exists(SelectedVersion.ServerEXE))
                    {
                        Console.Clear();
                        UiTools.WriteTitle();
                        Console.WriteLine("The server EXE no (longer?) exists! press any key to restart...");
                        Console.ReadKey();
                        Program.Main([]);
                        return;
                    }

                string GM = Config.GetString("GameMode");
                if (string.IsNullOrEmpty(GM))
                {
                    GameModeChoice();
                    GM = Config.GetString("GameMode");
                }
                // Only local builds read AskVersion. When it is true, the mode is asked on every
                // launch, even if one is already saved.
                if (Config.GetBool("AskVersion"))
                {
                    GameModeChoice();
                    GM = Config.GetString("GameMode");
                }
                // The server starts first with the runas verb, which with shell execute asks
                // Windows to run it elevated. Neither process is waited on.
                if (!string.IsNullOrEmpty(SelectedVersion.ServerEXE))
                    Process.Start(new ProcessStartInfo(SelectedVersion.ServerEXE, "")
                    {
                        WorkingDirectory = Path.GetDirectoryName(SelectedVersion.ServerEXE)!,
                        UseShellExecute = true,
                        Verb = "runas"

                    });

                Process.Start(new ProcessStartInfo(SelectedVersion.LocalPath, "+forcemode:" + GM)
                {
                    WorkingDirectory = Path.GetDirectoryName(SelectedVersion.LocalPath)!,
                    UseShellExecute = true
                });

            }
        }
        /// <summary>
        /// Stores vr for key 1 or screen for key 2 in GameMode. Any other key asks again by
        /// recursion, so it returns only once one of the two is saved.
        /// </summary>
        public static void GameModeChoice()
        {
            Console.Clear();
            UiTools.WriteTitle();
            Console.WriteLine("Would you like to play in: \n1: vr\n2: screen");
            ConsoleKeyInfo K = UiTools.InputBox();

            switch (K.KeyChar)
            {
                case '1':
                    Config.SetString("GameMode", "vr");
                    break;
                case '2':
                    Config.SetString("GameMode", "screen");
                    break;
                default:
                    GameModeChoice();
                    break;
            }
        }
        /// <summary>
        /// Key 1 goes to GameDownload.DownloadAutomatically and key 2 to Program.DownloadManually.
        /// Other keys re-prompt by recursion.
        /// </summary>
        public static void DownloadOptions()
        {
            Console.Clear();
            UiTools.WriteTitle();

            Console.WriteLine("would you like to:\n1: Automatically install the build through the launcher (using depotdownloader)\n2: Download it manually, using depot downloader");
            ConsoleKeyInfo K = UiTools.InputBox();
            switch (K.KeyChar)
            {
                case '1':
                    GameDownload.DownloadAutomatically();
                    break;
                case '2':
                    Program.DownloadManually();
                    break;
                default:
                    DownloadOptions();
                    break;
            }
        }
        /// <summary>
        /// Calls StartSelectedBuild afterwards, which repeats the whole build lookup and folder
        /// checks from the start.
        /// </summary>
        public static void PatchDownload()
        {
            Console.Clear();
            UiTools.WriteTitle();
            GameDownload.DownloadPatch();
            StartSelectedBuild();
        }
    }
}
