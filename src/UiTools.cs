/*
 * Console drawing helpers used by the program's screens: a logo whose colour comes from stored
 * config or, on first run, a split-test group, plus alert and banner text, a spinner, a one-key
 * input box and an arrow-key menu. Most helpers set Console.ForegroundColor and leave it set, so
 * later output inherits that colour unless it is reset; ShowBanner restores the previous colour.
 * The LightMode config flag picks the alert shade, and InputDelay adds a pause after key input.
 * SelectionChoice feeds ColoredSelectionChoice, which redraws the whole screen, title included, on
 * every key press.
 */
namespace ZenlaLor
{
    internal static class UiTools
    {
        /// <summary>
        /// Draws the logo either in "COLORFUL" style or as two shades of one ConsoleColor, after
        /// first settling the theme name in config.
        /// </summary>
        public static void WriteTitle()
        {
            string theme = Config.GetString("CurrentColor");

            if (string.IsNullOrEmpty(theme))
            {
                // Result blocks until the split-test lookup finishes; a failure surfaces as an
                // AggregateException.
                var group = SplitTesting.GetGroup("LogoColor").Result;

                // A NotFound group falls back to Blue, so the theme is never left empty after this
                // branch.
                if (group.Type == ZenlaLor.Models.GroupType.NotFound)
                {
                    Config.SetString("CurrentColor", "Blue");
                } else
                {
                    Config.SetString("CurrentColor", group.Name);
                }
                // Reads the stored value back, so theme matches what Config now holds rather than
                // the local choice.
                theme = Config.GetString("CurrentColor");
            }
            if (theme == "COLORFUL")
            {
                StringTools.WriteColored(
                    "███████╗██████╗ ██╗ ██████╗ ██████╗ ██╗   ██╗███████╗███████╗████████╗\r\n" +
                    "██╔════╝██╔══██╗██║██╔════╝██╔═══██╗██║   ██║██╔════╝██╔════╝╚══██╔══╝\r\n" +
                    "█████╗  ██████╔╝██║██║     ██║   ██║██║   ██║█████╗  ███████╗   ██║   \r\n" +
                    "██╔══╝  ██╔═══╝ ██║██║     ██║▄▄ ██║██║   ██║██╔══╝  ╚════██║   ██║   \r\n" +
                    "███████╗██║     ██║╚██████╗╚██████╔╝╚██████╔╝███████╗███████║   ██║   \r\n" +
                    "╚══════╝╚═╝     ╚═╝ ╚═════╝ ╚══▀▀═╝  ╚═════╝ ╚══════╝╚══════╝   ╚═╝   \r\n");
            }
            else
            {
                // Kept so the cursor can return to the second logo row once the left half is
                // written.
                var positionTop = Console.CursorTop;
                // Enum.Parse is case-sensitive and throws on names that are not ConsoleColor
                // members, so any theme other than COLORFUL must be an exact colour name.
                Console.ForegroundColor = Enum.Parse<ConsoleColor>(theme);
                Console.WriteLine(
                    "███████╗██████╗ ██╗ ██████╗ ██████╗ ██╗   ██╗███████╗███████╗████████╗\r\n" +
                    "██╔════╝██╔══██╗██║██╔════╝██╔═══██╗██║   ██║██╔════╝\r\n" +
                    "█████╗  ██████╔╝██║██║     ██║   ██║██║   ██║\r\n" +
                    "██╔══╝  ██╔═══╝ ██║██║     ██║▄▄ ██║██║\r\n" +
                    "███████╗██║     ██║╚██████╗\r\n" +
                    "╚══════╝╚═╝     ");
                // The first logo row was written whole in the bright colour, so the darker right
                // half starts on the second row.
                Console.CursorTop = positionTop + 1;
                string rightHalf =
                    "                                                     ██╔════╝╚══██╔══╝\r\n" +
                    "                                             █████╗  ███████╗   ██║\r\n" +
                    "                                          ██║██╔══╝  ╚════██║   ██║\r\n" +
                    "                           ╚██████╔╝╚██████╔╝███████╗███████║   ██║\r\n" +
                    "                ╚═╝ ╚═════╝ ╚══▀▀═╝  ╚═════╝ ╚══════╝╚══════╝   ╚═╝";
                // Needs a Dark counterpart to exist, so this works only for Blue, Green, Cyan,
                // Red, Magenta, Yellow and Gray; other themes throw here.
                Console.ForegroundColor = Enum.Parse<ConsoleColor>("Dark" + theme);
                for (int i = 0; i < rightHalf.Length; i++)
                {
                    // Spaces move the cursor instead of printing, so the bright left half
                    // underneath stays visible; the \r and \n characters are written and return to
                    // column 0 of the next row. For example, the first row skips 53 columns,
                    // exactly the width of that row's left part.
                    if (rightHalf[i] == ' ')
                    {
                        Console.CursorLeft++;
                    }
                    else
                    {
                        Console.Write(rightHalf[i]);
                    }
                }
            }
            
            // Ends the last logo row, which neither branch's string closes.
            Console.WriteLine();
            // Leaves red as the current colour; callers set their own afterwards, as
            // WriteTitle(string) does.
            Console.ForegroundColor = ConsoleColor.Red;
        }

        /// <summary>
        /// Writes a line in a yellow shade picked by LightMode and leaves that colour set.
        /// </summary>
        public static void WriteAlert(string Message)
        {
            if (Config.GetBool("LightMode"))
            {
                Console.ForegroundColor = ConsoleColor.DarkYellow;
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
            }
            Console.WriteLine(Message);
        }
        /// <summary>
        /// Same as WriteAlert but without a newline, so further text can follow on the same row.
        /// </summary>
        public static void WriteAlertS(string Message)
        {
            if (Config.GetBool("LightMode"))
            {
                Console.ForegroundColor = ConsoleColor.DarkYellow;
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
            }
            Console.Write(Message);
        }
        /// <summary>
        /// Has no await, so the whole animation runs on the caller's thread, taking about 800 ms
        /// across eight 100 ms sleeps. It draws a small rounded frame piece by piece over two rows,
        /// then blanks each piece and leaves the cursor at column 0 of the starting row.
        /// </summary>
        public static async Task LoadingIcon()
        {
            Console.Write("╭");
            Thread.Sleep(100);
            Console.Write("╮");
            Thread.Sleep(100);
            Console.WriteLine();
            Console.Write(" ╯");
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
            Console.WriteLine();
            Console.Write("╰ ");
            Thread.Sleep(100);
            Console.CursorLeft = 0;
            Console.Write(" ");
            Thread.Sleep(100);
            Console.CursorTop--;
            Console.CursorLeft = 0;
        }
        /// <summary>
        /// Draws a three-wide box over three rows and reads one key, which is echoed inside the
        /// box.
        /// </summary>
        public static ConsoleKeyInfo InputBox()
        {
            Console.WriteLine();
            Console.Write("╭");
            Console.Write("───");
            Console.Write("╮");
            Console.WriteLine();
            Console.Write("│");
            Console.Write("   ");
            Console.Write("│");
            Console.WriteLine();
            Console.Write("╰");
            Console.Write("───");
            Console.Write("╯");
            // After the bottom row the cursor is at column 5; stepping back 3 columns and up 1 row
            // puts it at column 2 of the middle row, the centre of the box.
            Console.CursorLeft -= 3;
            Console.CursorTop--;
            var key = Console.ReadKey();
            // Moves back to the bottom row so that WriteLine leaves the box entirely.
            Console.CursorTop++;
            Console.WriteLine();
            if (Config.GetBool("InputDelay"))
            {
                Thread.Sleep(250);
            }
            return key;
        }

        /// <summary>
        /// The title, then the subtitle on its own line.
        /// </summary>
        public static void WriteTitle(string Subtitle)
        {
            WriteTitle();
            // Replaces the red that WriteTitle() leaves set, so the subtitle uses the normal
            // foreground colour.
            Console.ForegroundColor = Statics.ForegroundColor;
            StringTools.WriteEmojiLine(Subtitle);
        }

        /// <summary>
        /// Shows the message boxed and waits for one key. Clears nothing; callers write their
        /// title first.
        /// </summary>
        public static void Popup(string Message)
        {
            EQCommunity.WriteContent(Message);
            // Any key dismisses the popup; the key is discarded, and the InputDelay pause still
            // applies.
            InputBox();
        }

        public static void FailureSound()
        {
            Console.Beep();
        }

        /// <summary>
        /// Gives every choice the normal foreground colour and delegates to ColoredSelectionChoice,
        /// so an empty list likewise yields null Content.
        /// </summary>
        public static Models.Selection SelectionChoice(List<string> Choices, string Subtitle, string Title = null)
        {
            return ColoredSelectionChoice(Choices.Select(A => new Models.ColoredChoice { Choice = A, Color = Statics.ForegroundColor }).ToList(), Subtitle, Title);
        }

        /// <summary>
        /// A menu of Choices, each drawn in its own colour. Up and down move the highlight; Enter
        /// gives Success, the right arrow Next and the left arrow Back, with the highlighted entry
        /// (null when there is none) as Content.
        /// </summary>
        public static Models.Selection ColoredSelectionChoice(List<Models.ColoredChoice> Choices, string Subtitle, string Title = null)
        {
            // Clamped to the range 0 through Count - 1 by the arrow checks below; with an empty
            // list it stays 0 because Down needs Highlighted < -1.
            var Highlighted = 0;
            while (true)
            {
                Console.Clear();
                // With no Title, WriteTitle() leaves red set, so the subtitle line below is
                // written in red.
                if (Title == null) WriteTitle(); else WriteTitle(Title);
                StringTools.WriteEmojiLine(Subtitle + " [use ↑ and ↓ to move, ⏎ to choose]");
                Console.WriteLine();
                for (int I = 0; I < Choices.Count; I++)
                {
                    Console.ForegroundColor = Choices[I].Color;
                    StringTools.WriteEmojiLine((I == Highlighted ? "> " : "  ") + Choices[I].Choice);
                }
                // Resets the colour so output after the menu does not take on the last choice's
                // colour.
                Console.ForegroundColor = Statics.ForegroundColor;

                var Key = Console.ReadKey(true).Key;
                if (Key == ConsoleKey.UpArrow && Highlighted > 0) Highlighted--;
                if (Key == ConsoleKey.DownArrow && Highlighted < Choices.Count - 1) Highlighted++;

                // Up, Down and every other key map to null and just redraw. For example, with
                // three choices Down, Down, Down stops at index 2, and Enter then returns the
                // third choice with Success.
                var Result = Key switch
                {
                    ConsoleKey.Enter => Models.SelectResult.Success,
                    ConsoleKey.RightArrow => Models.SelectResult.Next,
                    ConsoleKey.LeftArrow => Models.SelectResult.Back,
                    _ => (Models.SelectResult?)null
                };
                if (Result != null)
                    return new Models.Selection { Content = Choices.Count == 0 ? null : Choices[Highlighted].Choice, Result = Result.Value };
            }
        }

        /// <summary>
        /// A divider, the message and a divider in the alert colour, then the colour set before.
        /// </summary>
        public static void ShowBanner(string Message)
        {
            // Saved so the alert colour does not carry over to the caller's later output.
            var OldColor = Console.ForegroundColor;
            Console.ForegroundColor = Statics.AlertColor;
            InfoBanner(Message);
            Console.ForegroundColor = OldColor;
        }

        /// <summary>
        /// A divider, the message and a divider in the current colours.
        /// </summary>
        public static void InfoBanner(string Message)
        {
            EQCommunity.WriteDivider();
            Console.WriteLine(Message);
            EQCommunity.WriteDivider();
        }
    }
}
