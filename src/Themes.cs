/*
 * Runs the launcher's theme screens: browsing community themes, previewing one, building and
 * uploading a new one, and applying a theme or the built-in default. Colors live in the static
 * Statics fields and on Console itself. The active theme's id is kept under the "CurrentTheme"
 * config key. LoadTheme is the only method that stores that id, while PreviewTheme applies colors
 * without storing anything. Screens pass control by calling one another instead of returning
 * (ThemeMenu → FindThemes → PreviewTheme → FindThemes), and every network call is waited on with
 * .Result.
 */
using System.Net.Http;
using System.Text.Json;

namespace ZenlaLor;

/// <summary>
/// Class to handle Epic Quest theming!
/// </summary>
internal static class Themes
{
    /// <summary>
    /// Starts the theme menu within EpicQuest.
    /// </summary>
    public static void ThemeMenu()
    {
        // The picked label is matched against these exact strings, emoji included, so a label and
        // its case must change together. Any other pick, such as null, plays a failure sound and
        // redraws.
        switch (UiTools.SelectionChoice([
            "Go back 👈",
            "Find a theme 🔎",
            "My themes 🦊",
            "Create a theme 📈",
            "Reset to default theme 📉"
        ], "What would you like to do?", "🖼️ Launcher Themes!").Content)
        {
            case "Go back 👈":
                    // Going back re-enters Program.Main rather than returning to a caller.
                    Program.Main(new string[0]);
                    break;
            case "Find a theme 🔎":
                FindThemes();
                break;
            case "My themes 🦊":
                // This option only shows a popup and redraws the menu.
                UiTools.Popup("Feature coming soon!");
                ThemeMenu();
                break;
            case "Create a theme 📈":
                // Creating requires a stored EQCommunityLoginIdentifier; without one the menu is
                // shown again.
                if (string.IsNullOrEmpty(Config.GetString("EQCommunityLoginIdentifier")))
                {
                    UiTools.Popup("You need to be logged in to EQ Community to create a theme!");
                    ThemeMenu();
                    return;
                }
                CreateTheme();
                break;
            case "Reset to default theme 📉":
                // An empty id makes LoadTheme clear CurrentTheme and apply the default colors.
                LoadTheme("");
                ThemeMenu();
                break;
            default:
                UiTools.FailureSound();
                ThemeMenu();
                break;
        }
    }

    private static void CreateTheme()
    {
        // Starting values for the editor; ThemeId and Creator are left unset.
        var Theme = new Models.LauncherTheme()
        {
            AlertColor = (int)ConsoleColor.Yellow,
            BackgroundColor = (int)ConsoleColor.Black,
            CommunityBackgroundColor = (int)ConsoleColor.Black,
            ForegroundColor = (int)ConsoleColor.Red,
            CommunityForegroundColor = (int)ConsoleColor.Magenta,
            ThemeName = "New theme!"
        };

        var Done = false;
        while (!Done)
        {
            // Each label embeds the field's current value, so it changes from pass to pass, and
            // the branches below match by prefix rather than equality.
            var Choice = UiTools.SelectionChoice([
                "Go back (DELETES ALL PROGRESS)",
                "Theme Name [currently: '" + Theme.ThemeName + "']",
                "Background Color [currently: " + (ConsoleColor)Theme.BackgroundColor +"]",
                "Foreground Color [currently: " + (ConsoleColor)Theme.ForegroundColor + "]",
                "Community Background Color [currently: " + (ConsoleColor)Theme.CommunityBackgroundColor + "]",
                "Community Foreground Color [currently: " + (ConsoleColor)Theme.CommunityForegroundColor + "]",
                "Alert Color [currently: " + (ConsoleColor)Theme.AlertColor + "]",
                "Done! (upload and use the theme)"
                ], "What would you like to do?", "🖼️ Create a theme!").Content;

            // go back
            if (Choice == "Go back (DELETES ALL PROGRESS)")
            {
                ThemeMenu();
                return;
            }
            else
            if (Choice == null)
            {
                // A null pick just redraws the menu.
                continue;
            }
            else
            if (Choice.StartsWith("Theme Name"))
            {
                Theme.ThemeName = ThemeName();
            }
            else
            if (Choice.StartsWith("Background"))
            {
                // StartsWith checks only the start of the label, so "Background" does not catch
                // "Community Background ...". The picked ConsoleColor is stored as its int, as
                // LauncherTheme expects.
                Theme.BackgroundColor = (int)ThemeColor("background");
            }
            else
            if (Choice.StartsWith("Foreground"))
            {
                Theme.ForegroundColor = (int)ThemeColor("foreground");
            }
            else
            if (Choice.StartsWith("Community Background"))
            {
                Theme.CommunityBackgroundColor = (int)ThemeColor("community background");
            }
            else
            if (Choice.StartsWith("Community Foreground"))
            {
                Theme.CommunityForegroundColor = (int)ThemeColor("community foreground");
            }
            else
            if (Choice.StartsWith("Alert"))
            {
                Theme.AlertColor = (int)ThemeColor("alert");
            }
            else
            if (Choice.StartsWith("Done"))
            {
                Done = true;
            }
        }


        // The whole theme is sent as JSON in a single multipart field named "Theme".
        var Content = new MultipartFormDataContent();
        Content.Add(new StringContent(JsonSerializer.Serialize(Theme)), "Theme");

        try
        {
            Console.Clear();
            UiTools.WriteTitle("Uploading...");

            // Blocks on the request; a network error surfaces as an exception and lands in the
            // catch below, as does a null Item further on.
            var Result = Networking.Post<Models.CommunitySuccessResponse<Models.LauncherTheme>>("api/themes/create", Content).Result;

            if (!Result.Success)
            {
                Console.Clear();
                UiTools.WriteTitle("Failure!");
                UiTools.Popup("Failed to upload theme: " + Result.Error);
                ThemeMenu();
                return;
            }

            Console.Clear();
            UiTools.WriteTitle("Theme Uploaded!");

            // A success without a ThemeId can't be loaded, so it is reported instead of applied.
            if (string.IsNullOrEmpty(Result.Item.ThemeId))
            {
                UiTools.Popup("Invalid theme.");
                ThemeMenu();
                return;
            }

            UiTools.Popup("Theme uploaded successfully!");
            // Loading the new id stores it as CurrentTheme and applies its colors.
            LoadTheme(Result.Item.ThemeId);
            ThemeMenu();
            return;
        }
        catch
        {
            Console.Clear();
            UiTools.WriteTitle("Failure!");
            UiTools.Popup("Failed to upload theme.");
            ThemeMenu();
            return;
        }

    }
    /// <summary>
    /// Gets the user's color choice.
    /// </summary>
    /// <param name="Type"></param>
    /// <returns></returns>
    private static ConsoleColor ThemeColor(string Type)
    {
        Console.Clear();
        // All sixteen ConsoleColor values are offered.
        List<ConsoleColor> Colors = new List<ConsoleColor>();

        Colors.Add(ConsoleColor.Black);
        Colors.Add(ConsoleColor.White);
        Colors.Add(ConsoleColor.Red);
        Colors.Add(ConsoleColor.Green);
        Colors.Add(ConsoleColor.Blue);
        Colors.Add(ConsoleColor.Cyan);
        Colors.Add(ConsoleColor.Magenta);
        Colors.Add(ConsoleColor.Gray);
        Colors.Add(ConsoleColor.Yellow);
        Colors.Add(ConsoleColor.DarkRed);
        Colors.Add(ConsoleColor.DarkGreen);
        Colors.Add(ConsoleColor.DarkBlue);
        Colors.Add(ConsoleColor.DarkCyan);
        Colors.Add(ConsoleColor.DarkMagenta);
        Colors.Add(ConsoleColor.DarkGray);
        Colors.Add(ConsoleColor.DarkYellow);


        var ColoredChoices = new List<Models.ColoredChoice>();

        foreach (var ThisColor in Colors)
        {
            // An option drawn in the current background color would be invisible, so that one is
            // drawn in the theme foreground and labelled instead.
            if (ThisColor == Console.BackgroundColor)
            {
                ColoredChoices.Add(new Models.ColoredChoice()
                {
                    Choice = ThisColor.ToString() + " [Current background color]",
                    Color = Statics.ForegroundColor
                });
            }
            else
            {
                ColoredChoices.Add(new Models.ColoredChoice()
                {
                    Choice = ThisColor.ToString(),
                    Color = ThisColor
                });
            }
        }

        var Choice = UiTools.ColoredSelectionChoice(ColoredChoices, "Choose a " + Type + " color!").Content;
        // Sets the console foreground back to the theme color before any popup or return.
        Console.ForegroundColor = Statics.ForegroundColor;
        try
        {
            // Keeps only the text before "[", dropping the background-color suffix. A null pick
            // throws here and, like any parse failure, yields Black.
            return Enum.Parse<ConsoleColor>(Choice.Split("[")[0]);
        }
        catch
        {
            UiTools.Popup("Failed to select color! Defaulted to black.");
            return ConsoleColor.Black;
        }
    }

    private static string ThemeName()
    {
        Console.Clear();
        UiTools.WriteTitle();
        Console.WriteLine("Input a new theme name");
        Console.Write(">");
        Console.CursorVisible = true;
        var Name = Console.ReadLine();
        Console.CursorVisible = false;
        // An empty line, or null from ReadLine once input has ended, gets a placeholder name.
        if (string.IsNullOrEmpty(Name)) Name = "No name :p";
        return Name;
    }

    private static void FindThemes()
    {
        Console.Clear();
        UiTools.WriteTitle("🖼️ Newest community launcher themes!");
        Console.WriteLine("Loading...");
        List<Models.LauncherTheme> Themes = new List<Models.LauncherTheme>();
        try
        {
            // A null list throws at Count and, like any fetch failure, goes to the catch.
            Themes = Networking.Get<List<Models.LauncherTheme>>("api/themes/latest", false).Result;
            if (Themes.Count == 0)
            {
                Console.Clear();
                UiTools.WriteTitle("🖼️ Newest community launcher themes!");
                Console.WriteLine("No Results! Press any key to go back.");
                UiTools.InputBox();
                ThemeMenu();
                return;
            }
        }
        catch
        {
            UiTools.Popup("Failed to get themes.");
            ThemeMenu();
            return;
        }

        List<string> ThemeNames = new List<string>() { "go back 👈" };

        foreach(var Theme in Themes)
        {
            // Themes without a Creator are left out of the menu. Each remaining theme costs one
            // blocking profile request.
            if (!string.IsNullOrEmpty(Theme.Creator))
            {
                var Creator = EQCommunity.GetProfile(Theme.Creator).Result;
                // The entry layout is "name | @username emoji | id".
                ThemeNames.Add(Theme.ThemeName + " | @" + Creator.Username + " " + Creator.Emoji + " | " + Theme.ThemeId);
            }
            
        }

        var Selected = UiTools.SelectionChoice(ThemeNames, "Choose a theme").Content;

        // Only theme entries contain "|", so "go back 👈" and a null pick both return to the menu.
        if (Selected == null || !Selected.Contains("|"))
        {
            ThemeMenu();
            return;
        }

        // The id is the last " | " field, even when a theme name or username contains " | ".
        PreviewTheme(Selected.Split(" | ")[^1]);
    }
    private static void PreviewTheme(string ThemeId)
    {
        Console.Clear();
        try
        {
            // The theme is fetched again by id, not taken from the list.
            var Theme = Networking.Get<Models.LauncherTheme>("api/themes/" + ThemeId, false).Result;
            
            // The colors are applied to Statics and the console at once so the preview draws with
            // them. Nothing is stored, so leaving with N or on an invalid theme reloads the stored
            // CurrentTheme.
            Statics.ForegroundColor = (ConsoleColor)Theme.ForegroundColor;
            Statics.BackgroundColor = (ConsoleColor)Theme.BackgroundColor;
            Statics.CommunityForegroundColor = (ConsoleColor)Theme.CommunityForegroundColor;
            Statics.CommunityBackgroundColor = (ConsoleColor)Theme.CommunityBackgroundColor;
            Statics.AlertColor = (ConsoleColor)Theme.AlertColor;

            Console.ForegroundColor = (ConsoleColor)Theme.ForegroundColor;
            Console.BackgroundColor = (ConsoleColor)Theme.BackgroundColor;

            Console.Clear();

            UiTools.WriteTitle("Theme Preview");
            WriteSpace();
            Console.WriteLine("Normal Text");
            UiTools.ShowBanner("Banner on normal background");


            Console.ForegroundColor = (ConsoleColor)Theme.CommunityForegroundColor;
            Console.BackgroundColor = (ConsoleColor)Theme.CommunityBackgroundColor;

            // Five full-width blank lines paint a block in the community background. Moving the
            // cursor up five rows then writes the sample text over that block.
            WriteSpace();
            WriteSpace();
            WriteSpace();
            WriteSpace();
            WriteSpace();

            Console.CursorTop -= 5;

            Console.WriteLine("Community text");

            UiTools.ShowBanner("Banner on community background");

            // The id is checked only after drawing. An invalid theme restores the stored theme and
            // returns to the list.
            if (string.IsNullOrEmpty(Theme.ThemeId))
            {
                UiTools.Popup("Invalid theme.");
                LoadTheme(Config.GetString("CurrentTheme"));
                FindThemes();
                return;
            }

            Console.BackgroundColor = ConsoleColor.Black;
            Console.ForegroundColor = ConsoleColor.White;

            // The prompt area is painted the same way, seven rows of white on black whatever the
            // theme.
            WriteSpace();
            WriteSpace();
            WriteSpace();
            WriteSpace();
            WriteSpace();
            WriteSpace();
            WriteSpace();

            Console.CursorTop -= 7;

            UiTools.InfoBanner("Would you like to use this theme? | Y - yeah! | N - nope!");

            var Chosen = UiTools.InputBox();

            switch (Chosen.Key)
            {
                case ConsoleKey.Y:
                    // Y keeps the preview by storing its id, and N reapplies the stored theme;
                    // either way the list is shown again.
                    LoadTheme(Theme.ThemeId);
                    FindThemes();
                    break;
                case ConsoleKey.N:
                    LoadTheme(Config.GetString("CurrentTheme"));
                    FindThemes();
                    break;
                default:
                    UiTools.FailureSound();
                    // Any other key redraws the preview, which fetches the theme again.
                    PreviewTheme(Theme.ThemeId);
                    break;
            }


        }
        catch
        {
            // A failed fetch or drawing step returns to the theme menu.
            UiTools.Popup("Failed to get theme!");
            ThemeMenu();
        }
    }
    private static void WriteSpace()
    {
        // Builds a line of Console.WindowWidth spaces, for example 80 for an 80-column window, so
        // that WriteLine fills a whole row with the current background color.
        var Space = "";
        for (var I = 0; I < Console.WindowWidth; ++I)
        {
            Space += " ";
        }
        Console.WriteLine(Space);
    }


    public static void LoadTheme(string ThemeId)
    {
        Console.Clear();
        UiTools.WriteTitle("Setting theme...");
        Console.WriteLine("Loading...");
        // The id is stored before fetching, with null or empty stored as "". If the fetch fails,
        // the catch calls LoadTheme(""), which overwrites it with "" and applies the default, so
        // an id that fails to load does not stay stored.
        if (!string.IsNullOrEmpty(ThemeId))
        {
            Config.SetString("CurrentTheme", ThemeId);
        }
        else
        {
            Config.SetString("CurrentTheme", "");
        }
        try
        {
            if (string.IsNullOrEmpty(ThemeId))
            {                
                // The default path makes no network call, so the retry from the catch ends here.
                DefaultTheme();               
            }
            else
            {
                var Theme = Networking.Get<Models.LauncherTheme>("api/themes/" + ThemeId, true).Result;
                Statics.ForegroundColor = (ConsoleColor)Theme.ForegroundColor;
                Statics.BackgroundColor = (ConsoleColor)Theme.BackgroundColor;
                Statics.CommunityForegroundColor = (ConsoleColor)Theme.CommunityForegroundColor;
                Statics.CommunityBackgroundColor = (ConsoleColor)Theme.CommunityBackgroundColor;
                Statics.AlertColor = (ConsoleColor)Theme.AlertColor;
            }
            // The console takes its colors from Statics once all five fields are set.
            Console.ForegroundColor = Statics.ForegroundColor;
            Console.BackgroundColor = Statics.BackgroundColor;
        }
        catch
        {
            UiTools.Popup("Failed to get theme! Resetting to default.");
            LoadTheme("");
            return;
        }
    }
    private static void DefaultTheme()
    {
        Statics.ForegroundColor = ConsoleColor.Red;
        Statics.CommunityForegroundColor = ConsoleColor.Magenta;
        // Both foreground colors are the same in either mode. The LightMode flag picks white
        // backgrounds with a DarkYellow alert, and otherwise the backgrounds are black with a
        // Yellow alert.
        if (Config.GetBool("LightMode"))
        {
            Statics.BackgroundColor = ConsoleColor.White;
            Statics.CommunityBackgroundColor = ConsoleColor.White;
            Statics.AlertColor = ConsoleColor.DarkYellow;
        }
        else
        {
            Statics.BackgroundColor = ConsoleColor.Black;
            Statics.CommunityBackgroundColor = ConsoleColor.Black;
            Statics.AlertColor = ConsoleColor.Yellow;
        }
    }
}
