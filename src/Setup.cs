/*
 * Drives the launcher's console settings menu and its first-run game-version picker. Settings
 * draws one of two menu layouts, chosen by the SettingsMenu split-test group, reads a single key
 * and dispatches to a handler; each handler ends by calling Settings again, or Program.Main to
 * restart, rather than returning to a loop. Preferences live in Config under keys such as
 * DataPath, LightMode and DataCollection. User-added builds are a JSON list in LocalBuilds.json
 * under the roaming AppData EpicQuest folder, which LocalBuild, RemoveLocal and GameVersion read
 * and rewrite whole. FirstRunQuiz leads into GameVersion, which merges server and local builds and
 * saves the chosen one.
 */
using System;
using System.Net.Http;
using ZenlaLor.Models;
using System.Text;
using System.Security.Cryptography;
using System.Text.Json;
using System.IO.Compression;
using System.Windows.Forms;
using System.Runtime.Versioning;

namespace ZenlaLor
{
	internal static class Setup
    {
		/// <summary>
		/// Entry point for choosing a game version. GameVersion also re-enters it whenever a key
		/// press cannot be turned into a valid choice, which clears the screen and starts the
		/// picker again.
		/// </summary>
		public static void FirstRunQuiz()
        {
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("Loading...");
			GameVersion();
		}

		public static void Settings()
        {
			// Under Mono a Windows Forms dialog (PathChoice, LocalBuild) leaves its synchronization
			// context on this thread, and each .Result below would then wait on this thread forever.
			if (SynchronizationContext.Current is WindowsFormsSynchronizationContext)
				WindowsFormsSynchronizationContext.Uninstall();
            Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("[SETTINGS]");
			Console.WriteLine();
			// Blocks on the split-test lookup. GetGroup reports NotFound instead of throwing when
			// there is no default group, data collection is off or the server call fails, so the
			// old layout is the fallback. A group with any other name prints neither list, but the
			// keys below still work.
			var MenuTest = SplitTesting.GetGroup("SettingsMenu").Result;
			if (MenuTest.Type == GroupType.NotFound)
			{
				OldControls();
			} else
            {
				if (MenuTest.Name == "NewControls")
                {
					NewControls();
				} else if (MenuTest.Name == "OldControls")
                {
					OldControls();
                }
			}
			
			// Only the first key pressed is read. Letters match in either case, digits pick the
			// numbered items, and any unlisted key redraws the menu by calling Settings again.
			ConsoleKeyInfo Input = UiTools.InputBox();
			char Key = Input.KeyChar;
			switch (Key)
			{
				case '1':
					// Restarts from the program's entry point with no arguments to get back to the
					// main menu.
					Program.Main(new string[0]);
					break;
				case '2':
					// GameModeChoice returns here, so the menu is drawn again explicitly
					// afterwards.
					GameStart.GameModeChoice();
					Settings();
					break;
				case '3':
					PathChoice();
					break;
				case '4':
					LocalBuild();
					break;
				case '5':
					RemoveLocal();
					break;
				case '6':
					PrivateInstallKey();
					break;
				case '7':
					ClearData();
					break;
				case '8':
					Delete();
					break;
				case '9':
					LogoColor();
					break;
				case '0':
					LightMode();
					break;
				case 's':
					ToggleDataCollection();
					break;
				case 'S':
					ToggleDataCollection();
					break;
				case 'q':
					AskMode();
					break;
				case 'Q':
					AskMode();
					break;
				case 'e':
					ShowEmojis();
					break;
				case 'E':
					ShowEmojis();
					break;
				case 'd':
					SplitTestSettings();
					break;
				case 'D':
					SplitTestSettings();
					break;
				case 'i':
					ToggleInputDelay();
					break;
				case 'I':
					ToggleInputDelay();
					break;
				case 'c':
					ListErrorCodes();
					break;
				case 'C':
					ListErrorCodes();
					break;
				default:
					Settings();
					break;
			}
        }

		/// <summary>
		/// Fetches a code-to-description map from the api/error/codes endpoint and prints it
		/// numbered from 1, in dictionary order. Any exception, including one wrapped by .Result
		/// from the network call, falls into the catch and shows a failure message. Both paths wait
		/// for a key and return to Settings.
		/// </summary>
		static void ListErrorCodes()
        {
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("Loading...");
			try
			{
				Dictionary<string, string> Codes = Networking.Get<Dictionary<string, string>>("api/error/codes").Result;
				Console.Clear();
				UiTools.WriteTitle();
				// With fewer than ten entries a warning line is printed above the list, and the
				// list is still shown.
				if (Codes.Count() < 10) { UiTools.WriteAlert("This list may be incomplete!"); Console.WriteLine(); }
				Console.ForegroundColor = ConsoleColor.Red;
				EQCommunity.WriteDivider();
				int c = 0;
				foreach (KeyValuePair<string,string> code in Codes)
                {
					c++;
					Console.WriteLine("[" + c + "] " + code.Key + " : " + code.Value);
                }
				EQCommunity.WriteDivider();
				Console.WriteLine();
				Console.WriteLine("Press any key to go back.");
				UiTools.InputBox();
				Settings();
			} catch
            {
				Console.Clear();
				UiTools.WriteTitle();
				Console.WriteLine("Failed to get error code definitions! Press any key to go back.");
				UiTools.InputBox();
				Settings();
			}
        }

		/// <summary>
		/// Each of these toggles flips one stored Config boolean and redraws the menu, whose labels
		/// then show the new value.
		/// </summary>
		static void AskMode()
        {
			Config.SetBool("AskVersion", !Config.GetBool("AskVersion"));
			Settings();
        }

		static void ToggleDataCollection()
        {
			Config.SetBool("DataCollection", !Config.GetBool("DataCollection"));
			Settings();
		}

		static void ToggleInputDelay()
        {
			Config.SetBool("InputDelay", !Config.GetBool("InputDelay"));
			Settings();
        }

		/// <summary>
		/// Prints the plain-text menu with the raw True or False of each setting. It only draws;
		/// Settings reads the key.
		/// </summary>
		static void OldControls()
        {
			Console.WriteLine("1: Go back");
			Console.WriteLine("2: Game Mode (vr or screen)");
			Console.WriteLine("3: Choose default install path  [Currently "+Config.GetString("DataPath")+"]");
			Console.WriteLine("4: Add a local build [such as any non-EQ servers you may have!]");
			Console.WriteLine("5: Remove a local build");
			Console.WriteLine("6: Add a private install key");
			Console.WriteLine("7: Reset to defaults");
			Console.WriteLine("8: Delete a build");
			Console.WriteLine("9: Change logo color");
			Console.WriteLine("0: Toggle light mode [Currently: " + Config.GetBool("LightMode")+"]");
			Console.WriteLine("S: Toggle data collection [Currently: " + Config.GetBool("DataCollection") + "]");
			Console.WriteLine("Q: Ask if vr every time [Currently: " + Config.GetBool("AskVersion") + "]");
			Console.WriteLine("E: Show Emojis [Currently: " + Config.GetBool("ShowEmojis") + "]");
			Console.WriteLine("I: Input Delay [Currently: " + Config.GetBool("InputDelay") + "]");
			Console.WriteLine("C: Error Codes");
		}

		/// <summary>
		/// Builds the same fifteen options as OldControls, with emoji and Enabled or Disabled
		/// wording, and hands them to EQCommunity.WriteControls for drawing. The light-mode label
		/// shows the negation of the stored value, which is the state pressing 0 would switch to.
		/// </summary>
		static void NewControls()
        {
			string Collection = "Disabled";
			if (Config.GetBool("DataCollection"))
            {
				Collection = "Enabled";
            }

			string Version = "Disabled";
			if (Config.GetBool("AskVersion"))
			{
				Version = "Enabled";
			}

			string Emojis = "Disabled";
			if (Config.GetBool("ShowEmojis"))
			{
				Emojis = "Enabled";
			}

			string Delay = "Disabled";
			if (Config.GetBool("InputDelay"))
			{
				Delay = "Enabled";
			}

			Dictionary<string, string> Opts = new Dictionary<string, string>()
			{
				{ "1", "Go back 👈 " },
				{ "2", "Game Mode (vr or screen) 💻 " },
				{ "3", "Choose default install path  [Currently " + Config.GetString("DataPath") + "] 📁 " },
				{ "4", "Add a local build 💾 " },
				{ "5", "Remove a local build 🗑️ " },
				{ "6", "Add a private install key 🗝️ " },
				{ "7", "Reset to defaults 🔥 " },
				{ "8", "Delete a build ⚠️ " },
				{ "9", "Change logo color 🌈 " },
				{ "0", "Toggle light mode ["+(!Config.GetBool("LightMode")) + "] ☀️ " },
				{ "S", "Toggle Data Collection [Currently "+Collection+"] 📃 " },
				{ "Q", "Ask for VR every time [Currently "+Version+"] 🖥️ " },
				{ "E", "Show Emojis [Currently "+Emojis+"] 😸 " },
				{ "I", "Input Delay [Currently "+Delay+"] ⏱️ " },
				{ "C", "Error Codes 🔒 " }
			};
			EQCommunity.WriteControls(Opts);
        }



		static void ShowEmojis()
        {
			Config.SetBool("ShowEmojis", !Config.GetBool("ShowEmojis"));
			Settings();
        }

		/// <summary>
		/// Flips LightMode and repaints the background to match. Yellow is not offered as a logo
		/// colour in light mode, so a stored Yellow is replaced with COLORFUL and the colour picker
		/// opens with a notice. The early return keeps Settings from being called twice, since
		/// LogoColor goes back to Settings itself.
		/// </summary>
		static void LightMode()
        {
			Config.SetBool("LightMode", !Config.GetBool("LightMode"));
			if (Config.GetBool("LightMode")) { Console.BackgroundColor = ConsoleColor.White;
				if (Config.GetString("CurrentColor") == "Yellow")
                {
					Config.SetString("CurrentColor", "COLORFUL");
					LogoColor("[Current logo color not available on light mode.]");
					return;
                }
			}
			else { Console.BackgroundColor = ConsoleColor.Black; }
			Settings();
        }

		/// <summary>
		/// Lists the plain colours, each printed in its own colour, then a COLORFUL entry one past
		/// the end. In dark mode there are seven colours, so the loop leaves i at 7 and COLORFUL is
		/// number 8. In light mode Yellow is dropped and COLORFUL is 7.
		/// </summary>
		static void LogoColor(string msg = null)
        {
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("Change logo color");
			if (!String.IsNullOrEmpty(msg))
            {
				Console.WriteLine(msg);
            }
			Console.WriteLine();
			List<ConsoleColor> Colors = new List<ConsoleColor>()
			{
				ConsoleColor.Red, ConsoleColor.Green, ConsoleColor.Blue, ConsoleColor.Cyan, ConsoleColor.Magenta, ConsoleColor.Gray
			};
			if (!Config.GetBool("LightMode"))
            {
				Colors.Add(ConsoleColor.Yellow);
            }
			int i = 0;
			for (i = 0; i < Colors.Count; i++)

			{
				Console.ForegroundColor = Colors[i];
				Console.WriteLine("[" + (i + 1) + "] " + Colors[i].ToString());
			}
			StringTools.WriteColored("[" + (i + 1) + "] COLORFUL");
			Console.WriteLine();
			EQCommunity.WriteDivider();
			Console.WriteLine("Press 1 - " + (i+1) + " to choose a color!");
			EQCommunity.WriteDivider();
			ConsoleKeyInfo Input = UiTools.InputBox();
			try
            {
				// Key 3 stores Blue in both modes. Any digit at or above COLORFUL's number, such
				// as 8 or 9 in dark mode, stores COLORFUL. A non-digit fails int.Parse, and 0
				// indexes Colors[-1]; both throw into the catch, which redraws the picker.
				int NewNum = int.Parse(Input.KeyChar.ToString());
				if (NewNum < (Colors.Count + 1))
                {
					Config.SetString("CurrentColor", Colors[NewNum - 1].ToString());
				} else
                {
					Config.SetString("CurrentColor", "COLORFUL");
				}

			}
			catch
			{
				// Returns after the redraw so that Settings is reached only through the redrawn
				// picker.
				LogoColor();
				return;
			}
			Settings();
        }

		/// <summary>
		/// Placeholder screen that shows a notice, waits for a key and goes back to Settings.
		/// </summary>
		static void PrivateInstallKey()
        {
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("coming soon!");
			Console.WriteLine("press any key to go back");
			UiTools.InputBox();
			Settings();
		}

		/// <summary>
		/// Same placeholder screen as PrivateInstallKey.
		/// </summary>
		static void SplitTestSettings()
        {
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("coming soon!");
			Console.WriteLine("press any key to go back");
			UiTools.InputBox();
			Settings();
		}

		/// <summary>
		/// Loads the local build list from LocalBuilds.json, lets the user pick one by its number,
		/// removes it and writes the whole list back. Only one key is read, so only the first nine
		/// builds can be chosen.
		/// </summary>
		static void RemoveLocal()
        {
			string LocalDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EpicQuest\\";
			var Versions = JsonSerializer.Deserialize<List<GameVersion>>(File.ReadAllText(LocalDataPath+"LocalBuilds.json"));
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("Please select a build to delete! (or [X] for NONE :p)");
			Console.WriteLine();
			Console.WriteLine("=========================================");
			Console.WriteLine();
			for (int i = 0; i < Versions.Count; i++)
            {
				Console.WriteLine((i + 1) + ": " + Versions[i].FriendlyName + "\n" + Versions[i].Description+"\n");
            }
			Console.WriteLine();
			Console.WriteLine("=========================================");
			ConsoleKeyInfo Input = UiTools.InputBox();
			// Only lowercase x cancels. An uppercase X fails to parse and is handled as an invalid
			// choice.
			if (Input.KeyChar == 'x')
            {
				Settings();
				return;
            }
			try
            {
				int Choice = int.Parse(Input.KeyChar.ToString());
				// Choice 0, a number past the end or a non-digit throws here, and the catch
				// restarts the launcher instead of returning to Settings. The file is left
				// unchanged because it is written only after this block.
				Versions.RemoveAt(Choice - 1);
            } catch
            {
				Console.Clear();
				UiTools.WriteTitle();
				Console.WriteLine("Invalid! press any key to restart... :p");
				Console.ReadKey();
				Program.Main(new string[0]);
				return;
            }
			File.WriteAllText(LocalDataPath + "LocalBuilds.json", JsonSerializer.Serialize(Versions));
			Settings();
		}

		/// <summary>
		/// Offers only the builds from the server's launcher/versions list, not local ones, and
		/// empties the installed folder of the chosen build. If the download fails the launcher
		/// restarts; with an empty list any key just returns to Settings.
		/// </summary>
		static void Delete()
        {
			string DataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EpicQuest\\";
			List<GameVersion> GameVersions;
			try
			{
				GameVersions = Networking.Get<List<GameVersion>>("launcher/versions", false).Result;
			}
			catch
			{
				Console.Clear();
				UiTools.WriteTitle();
				Console.WriteLine("Failed to download Game Versions! Press any key to restart...");
				Console.ReadKey();
				Program.Main(new string[0]);
				return;
			}
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("Please select a game version (press the corresponding number on your keyboard): ");
			Console.WriteLine();
			Console.WriteLine("=========================================");
			Console.WriteLine();
			for (int i = 0; i < GameVersions.Count; i++)
			{
				Console.WriteLine((i + 1) + ": " + GameVersions[i].FriendlyName + "\n" + GameVersions[i].Description);
			}
			if (GameVersions.Count == 0)
			{
				Console.WriteLine("hmm, it seems no game versions were found on the server... maybe add your own in settings! [|=3]");
				Console.WriteLine("press ANY key to continue!");
			}
			Console.WriteLine();
			Console.WriteLine("=========================================");
			ConsoleKeyInfo Input = UiTools.InputBox();
			try
			{
				if (GameVersions.Count > 0)
				{
					int Version = int.Parse(Input.KeyChar.ToString());
					GameVersion SelectedVersion = GameVersions[Version - 1];
					// The manifest id names the build's folder under DataPath. A bad key, a
					// missing folder or a failed deletion all reach the catch below.
					DeleteFolder("/" + SelectedVersion.Manifest);
					Settings();
				} else { Settings(); }
			} catch (Exception)
            {
				Console.Clear();
				UiTools.WriteTitle();
				Console.WriteLine("Failed to delete build folder with code: boop [|xp] (press any key to continue) also ur welcome bramble for that error code! :p");
				UiTools.InputBox();
				Settings();
            }

		}

		/// <summary>
		/// Deletes every file and, recursively, every subdirectory inside DataPath plus Name, but
		/// leaves that folder itself in place. Name is appended with no separator added, so callers
		/// pass it with a leading slash, as Delete does with the manifest id. A folder that does
		/// not exist makes GetFiles throw DirectoryNotFoundException to the caller.
		/// </summary>
		public static void DeleteFolder(string Name)
		{
			DirectoryInfo directory = new DirectoryInfo(Config.GetString("DataPath") + Name);
			FileInfo[] files = directory.GetFiles();
			foreach (FileInfo file in files)
			{
				file.Delete();
			}
			DirectoryInfo[] dirs = directory.GetDirectories();
			foreach (DirectoryInfo dir in dirs)
			{
				dir.Delete(true);
			}
		}

		/// <summary>
		/// Asks for confirmation before Config.Clear. Only lowercase y and n are recognised; any
		/// other key, including Y or N, redraws the prompt. After clearing, the launcher restarts
		/// through Program.Main.
		/// </summary>
		static void ClearData()
        {
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("[WARNING]");
			Console.WriteLine("this will clear ALL EpicQuest launcher data!");
			Console.WriteLine();
			Console.WriteLine("Press [Y] to continue, or [N] to go back without resetting");
			ConsoleKeyInfo Input = UiTools.InputBox();
			char Key = Input.KeyChar;
			switch (Key)
			{
				case 'y':
					Config.Clear();
					Program.Main(new string[0]);
					break;
				case 'n':
					Settings();
					break;
				default:
					ClearData();
                    break;
			}
		}

		/// <summary>
		/// Saves the folder picked in the dialog as DataPath and makes sure a temp subfolder exists
		/// in it. Cancelling keeps the old path, and Settings is called either way.
		/// </summary>
		static void PathChoice()
        {
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.ShowNewFolderButton = true;
			if (fbd.ShowDialog() == DialogResult.OK)
			{
				Config.SetString("DataPath", fbd.SelectedPath);
				if (!Directory.Exists(fbd.SelectedPath+"\\temp"))
                {
					Directory.CreateDirectory(fbd.SelectedPath + "\\temp");
                }
			}
			Settings();
		}

		/// <summary>
		/// Walks the user through adding a build: a game EXE picked with a file dialog, an optional
		/// server EXE, then a friendly name, description and manifest id typed on the console. The
		/// list is read before any prompt and written back whole at the end, so cancelling either
		/// dialog returns to Settings without touching the file.
		/// </summary>
		static void LocalBuild()
        {
			string LocalDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EpicQuest\\";

			var Versions = JsonSerializer.Deserialize<List<GameVersion>>(File.ReadAllText(LocalDataPath+"LocalBuilds.json"));
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("[Add a local build!]");
			Console.WriteLine("First, select your game Executable.");
			Console.WriteLine();
			Console.WriteLine("Press any key to select an EXE");
			UiTools.InputBox();
			string GameEXE = "";
			OpenFileDialog FileSelect = new OpenFileDialog();
			FileSelect.Filter = "exe files (*.exe)|*.exe";
			FileSelect.FilterIndex = 2;
			FileSelect.Title = "Select a game EXE";
			FileSelect.DefaultExt = "exe";
			if (FileSelect.ShowDialog() == DialogResult.OK)
			{
				GameEXE = FileSelect.FileName;
			}
			else
			{
				Settings();
				return;
			}
			string ServerEXE = "";
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("[Add a local build!]");
			Console.WriteLine("Thanks! Next, does your build use a localhost server?");
			Console.WriteLine();
			Console.WriteLine("[Y] for yes, or any other key for no");
			ConsoleKeyInfo UsesServer = UiTools.InputBox();
			// Only lowercase y asks for a server EXE; any other key leaves ServerEXE empty.
			if (UsesServer.KeyChar == 'y')
			{
				OpenFileDialog ServerSelect = new OpenFileDialog();
				ServerSelect.Title = "Select a server EXE";
				ServerSelect.DefaultExt = "exe";
				if (ServerSelect.ShowDialog() == DialogResult.OK)
				{
					ServerEXE = ServerSelect.FileName;
				}
				else
				{
					Settings();
					return;
				}
			}
			string Name = "";
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("[Add a local build!]");
			Console.WriteLine("Thanks! Next, What would you like a Friendly Name for this build to be?");
			Console.WriteLine();
			Console.Write(">");
			Name = Console.ReadLine()!;
			string Desc = "";
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("[Add a local build!]");
			Console.WriteLine("Thanks! Next, how would you describe this build?");
			Console.WriteLine();
			Console.Write(">");
			Desc = Console.ReadLine()!;
			string Manifest = "";
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("[Add a local build!]");
			Console.WriteLine("Thanks! Finally, What's this build's steam manifest id?");
			Console.WriteLine();
			Console.Write(">");
			Manifest = Console.ReadLine()!;
			// Local marks the entry as user-added, and LocalPath holds the chosen game EXE. The
			// typed text is stored as entered, with no checks.
			Versions.Add(new GameVersion
			{
				ServerEXE = ServerEXE,
				FriendlyName = Name,
				Description = Desc,
				Local = true,
				LocalPath = GameEXE,
				Manifest = Manifest
			});
			File.WriteAllText(LocalDataPath+"LocalBuilds.json", JsonSerializer.Serialize(Versions));

			Settings();
		}

		/// <summary>
		/// Shows server builds followed by local builds in one numbered list and stores the chosen
		/// one in Config. On a download failure the launcher restarts. On a valid choice, or any
		/// key when the list is empty, it sets FirstRun and restarts through Program.Main.
		/// </summary>
		static void GameVersion()
        {
			string LocalDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EpicQuest\\";

			var LocalVersions = JsonSerializer.Deserialize<List<GameVersion>>(File.ReadAllText(LocalDataPath+"LocalBuilds.json"));
			List<GameVersion> GameVersions;
			try
            {
				GameVersions = Networking.Get<List<GameVersion>>("launcher/versions", false).Result;
			} catch
            {
				Console.Clear();
				UiTools.WriteTitle();
				Console.WriteLine("Failed to download Game Versions! Press any key to restart...");
				Console.ReadKey();
				Program.Main(new string[0]);
				return;
            }
			// Server entries keep numbers 1 to n and local builds follow them, so with 3 server
			// builds the first local build is key 4.
			GameVersions.AddRange(LocalVersions);
			Console.Clear();
			UiTools.WriteTitle();
			Console.WriteLine("Please select a game version (press the corresponding number on your keyboard): ");
			Console.WriteLine();
			EQCommunity.WriteDivider();
			Console.WriteLine();
			for (int i = 0; i < GameVersions.Count; i++)
			{
				Console.WriteLine((i+1)+": " + GameVersions[i].FriendlyName + "\n" + GameVersions[i].Description);
				Console.WriteLine();
			}
			// Moves the cursor up one row so that the next output overwrites the blank line
			// printed after the last entry.
			Console.CursorTop--;
			if (GameVersions.Count == 0) {
				Console.WriteLine("hmm, it seems no game versions were found on the server... maybe add your own in settings! [|=3]");
				Console.WriteLine("press ANY key to continue!");
			}
			Console.WriteLine();
			EQCommunity.WriteDivider();
			ConsoleKeyInfo Input = UiTools.InputBox();
			try
			{
				if (GameVersions.Count > 0) {
					int Version = int.Parse(Input.KeyChar.ToString());
					GameVersion SelectedVersion = GameVersions[Version - 1];

					Config.SetString("GameVersion", SelectedVersion.Manifest);
					Config.SetString("GameExe", SelectedVersion.Executable);
					Config.SetString("GameVersionFriendlyName", SelectedVersion.FriendlyName);
					// An empty ApiPath is written when the build has no API server URL, so a value
					// left by a previously chosen build does not carry over.
					if (!String.IsNullOrEmpty(SelectedVersion.ApiServerURL))
					{
						Config.SetString("ApiPath", SelectedVersion.ApiServerURL);
					}
					else
					{
						Config.SetString("ApiPath", "");
					}

					Config.SetBool("FirstRun", true);
					Program.Main(new string[0]);
				}
				else {
					Config.SetBool("FirstRun", true);
					Program.Main(new string[0]);
				}
			} catch
            {
				// A non-digit key, 0 or a number past the end of the list throws above, and the
				// quiz starts over.
				FirstRunQuiz();
			}
		}
    }
}
