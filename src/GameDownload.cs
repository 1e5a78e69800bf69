/*
 * Installs a game build in stages: fetch a downloader archive, unpack it into DataPath\Temp, run
 * the unpacked executable to fetch the build for the configured GameVersion into
 * DataPath\<version>, then fetch and unpack a matching patch archive over it. Each slow step runs
 * on a background task while the calling thread polls the shared Downloading or Extracting flag
 * and draws a spinner. Failures inside those tasks are not thrown to the caller. Instead they set
 * ErrorString, which CheckError shows after each step so the user can leave to the menu or carry
 * on.
 */
using System.Diagnostics;
using System.IO.Compression;


namespace ZenlaLor
{
    static class GameDownload
    {
        /// <summary>
        /// Set by the background tasks and polled by the calling thread. True means the current
        /// step is still running.
        /// </summary>
        static bool Extracting = false;
        static bool Downloading = false;
        /// <summary>
        /// Empty means no failure. Any non-empty text makes CheckError stop and prompt, and it is
        /// reset to empty once the user picks X or C.
        /// </summary>
        public static string ErrorString = "";
        public static void DownloadAutomatically()
        {
            string VersionManifest = Config.GetString("GameVersion");
            Console.Clear();
            UiTools.WriteTitle();

            Console.WriteLine("Downloading DepotDownloader from GitHub...");

            // Set before the task starts so the polling loop below cannot read false and skip
            // waiting before the task has even begun.
            Downloading = true;
            Task.Run(async () =>
            {
                Downloading = true;
                // Any exception from the download becomes ErrorString rather than being thrown,
                // because nothing awaits this task.
                try
                {
                    await Networking.DownloadFileFull("https://github.com/SteamRE/DepotDownloader/releases/download/DepotDownloader_2.5.0/DepotDownloader-windows-x64.zip", "DepotDownloader.zip");
                }
                catch
                {
                    ErrorString = "Failed to download file: DepotDownloader.zip from https://github.com/SteamRE/DepotDownloader/releases/download/DepotDownloader_2.5.0/DepotDownloader-windows-x64.zip";
                }
                Downloading = false;
            }
            );

            // Draws a small animation across two console rows. Each frame waits 100 ms, and the
            // cursor is moved back up and to column 0 so the next cycle overwrites the last. The
            // flag is only checked between full eight-frame cycles, so waiting can end up to about
            // 0.8 s after the task finishes.
            while (Downloading)
            {
                Console.Write("╭");
                Thread.Sleep(100);
                Console.Write("╮");
                Thread.Sleep(100);
                Console.WriteLine(); Console.Write(" ╯");
                Thread.Sleep(100);
                Console.CursorLeft = 0;
                Console.Write("╰");
                Thread.Sleep(100);
                Console.CursorTop--;
                Console.CursorLeft = 0;
                Console.Write(" ");
                Thread.Sleep(100);
                Console.Write(" ");
                Thread.Sleep(100);
                Console.WriteLine(); Console.Write("╰ ");
                Thread.Sleep(100);
                Console.CursorLeft = 0;
                Console.Write(" ");
                Thread.Sleep(100);
                Console.CursorTop--;
                Console.CursorLeft = 0;
            }

            // Runs after the flag drops so a failed download is reported before extraction is
            // attempted.
            CheckError();

            Console.Clear();
            Console.WriteLine("download complete!");
            Console.WriteLine("extracting...");
            // Set here as well as inside ExtractFile, so the loop below waits even if the task has
            // not started yet.
            Extracting = true;
            string DataPath = Config.GetString("DataPath");

            string TempDirectory = DataPath + "\\Temp\\";
            Task.Run(() =>
            {
                ExtractFile("DepotDownloader.zip", TempDirectory);
            }
            );
            while (Extracting)
            {
                Console.Write("╭");
                Thread.Sleep(100);
                Console.Write("╮");
                Thread.Sleep(100);
                Console.WriteLine(); Console.Write(" ╯");
                Thread.Sleep(100);
                Console.CursorLeft = 0;
                Console.Write("╰");
                Thread.Sleep(100);
                Console.CursorTop--;
                Console.CursorLeft = 0;
                Console.Write(" ");
                Thread.Sleep(100);
                Console.Write(" ");
                Thread.Sleep(100);
                Console.WriteLine(); Console.Write("╰ ");
                Thread.Sleep(100);
                Console.CursorLeft = 0;
                Console.Write(" ");
                Thread.Sleep(100);
                Console.CursorTop--;
                Console.CursorLeft = 0;
            }

            CheckError();

            Console.Clear();
            Console.WriteLine("extracted!");

            Thread.Sleep(250);
            Console.Clear();
            Console.WriteLine("Enter your steam username [for DepotDownloader]");
            Console.Write("> ");
            string Username = Console.ReadLine();
            Console.WriteLine("starting DepotDownloader...");
            // The tool gets the configured manifest and writes into DataPath\<manifest>. For
            // example, DataPath C:\Data and GameVersion 123 give -dir "C:\Data\123", the same
            // folder DownloadPatch extracts into. The username is quoted so a name with spaces
            // stays one argument.
            Process DepotDownloader = Process.Start(TempDirectory + "DepotDownloader.exe", "-app 471710 -depot 471711 -manifest " + VersionManifest + " -username \"" + Username + "\" -dir \"" + DataPath + "\\" + VersionManifest + "\"");
            // Blocks until the tool exits. Its exit code is not read, so the user's answer below
            // decides whether the build counts as downloaded.
            DepotDownloader.WaitForExit();
            Console.WriteLine("^ Was that a success? Press 'N' to try again, or 'Y' to continue");
            ConsoleKeyInfo Confirm = UiTools.InputBox();
            Thread.Sleep(250);
            // Any key other than Y restarts the whole routine by recursion, including fetching and
            // unpacking the downloader archive again.
            switch (Confirm.Key)
            {
                case ConsoleKey.N:
                    DownloadAutomatically();
                    break;

                case ConsoleKey.Y:
                    Console.Clear();
                    Console.WriteLine("the build is (probably) downloaded!");
                    DownloadPatch();
                    break;
                default:
                    DownloadAutomatically();
                    break;
            }
        }

        /// <summary>
        /// Downloads patch&lt;manifest&gt;.zip and unpacks it into DataPath\&lt;manifest&gt;,
        /// replacing same-named files of the build. As an async void method, it hands control back
        /// to its caller at the first await in the polling loop, and the remaining steps continue
        /// after that.
        /// </summary>
        public static async void DownloadPatch()
        {
            Console.Clear();
            UiTools.WriteTitle();
            Console.WriteLine("downloading the patch...");

            Downloading = true;
            string VersionManifest = Config.GetString("GameVersion");

            // For GameVersion 123 this is patch123.zip, requested from cdn/zips/patch123.zip.
            string FileName = "patch" + VersionManifest + ".zip";

            Task.Run(async () =>
            {
                Downloading = true;
                try
                {
                    await Networking.DownloadFile("cdn/zips/" + FileName, FileName);
                }
                catch
                {
                    ErrorString = "Failed to download file: patch" + VersionManifest + ".zip";
                }
                Downloading = false;
            }
            );

            while (Downloading)
            {
                // Each wait is done by awaiting UiTools.LoadingIcon instead of the inline spinner
                // used in DownloadAutomatically.
                await UiTools.LoadingIcon();
            }

            CheckError();

            Console.Clear();
            Console.WriteLine("PATCH download complete!");
            Console.WriteLine("extracting the patch...");
            Extracting = true;
            string DataPath = Config.GetString("DataPath");

            string Destination = DataPath + "\\" + VersionManifest;
            Task.Run(() =>
            {
                ExtractFile(FileName, Destination);
            }
            );
            while (Extracting)
            {
                await UiTools.LoadingIcon();
            }

            CheckError();

            Console.Clear();
            Console.WriteLine("PATCH extracted!");

            Thread.Sleep(250);
            Console.Clear();
            Console.WriteLine("the build has been patched!");
        }

        /// <summary>
        /// Does nothing when ErrorString is empty. Otherwise it shows the message between dividers
        /// and waits for a key. X clears the error and calls Program.Main with no arguments. C
        /// clears it and returns so the caller goes on. Any other key shows the prompt again by
        /// recursion.
        /// </summary>
        public static void CheckError()
        {
            if (!string.IsNullOrEmpty(ErrorString))
            {
                Console.Clear();
                UiTools.WriteTitle();
                Console.WriteLine("Something went wrong!");
                EQCommunity.WriteDivider();
                Console.WriteLine(ErrorString);
                EQCommunity.WriteDivider();
                Console.WriteLine("[X] - Quit to Main Menu \n[C] - Continue anyway (probably won't end well)");
                ConsoleKeyInfo ConfirmKey = UiTools.InputBox();
                switch (ConfirmKey.Key)
                {
                    case ConsoleKey.X:
                        ErrorString = "";
                        Program.Main([]);
                        break;

                    case ConsoleKey.C:
                        ErrorString = "";
                        break;

                    default:
                        CheckError();
                        break;
                }
            }
        }
        /// <summary>
        /// Always reads the archive from DataPath\Temp\, whatever Destination is, and extracts
        /// every entry with overwriting on. A missing or unreadable archive sets ErrorString
        /// instead of throwing. Extracting is cleared after the try either way, which is what ends
        /// the caller's polling loop.
        /// </summary>
        public static void ExtractFile(string FileName, string Destination)
        {
            string DataPath = Config.GetString("DataPath");
            Extracting = true;
            try
            {
                using (ZipArchive Archive = ZipFile.OpenRead(DataPath + "\\Temp\\" + FileName))
                    Archive.ExtractToDirectory(Destination, overwriteFiles: true);
            }
            catch(Exception)
            {
                ErrorString = "Failed to extract file " + FileName + " to " + Destination;
            }
            Extracting = false;
        }
    }
}
