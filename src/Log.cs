/*
 * Prints framed, coloured console messages filtered by one shared threshold. Each method returns
 * early when Level is greater than its own LogLevel value, so a message prints only when Level is
 * at or below that method's level in the enum. After printing, every method sets the foreground
 * colour to DarkMagenta, so later console text appears in that colour.
 */
namespace ZenlaLor
{
    public static class Log
    {
        /// <summary>
        /// A static field with no initializer, so it holds the enum's zero value until something
        /// assigns it.
        /// </summary>
        public static LogLevel Level;
        public static void Debug(string msg)
        {
            if (Level > LogLevel.Debug)
                return;

            Console.ForegroundColor = ConsoleColor.DarkGray;
            // The message is framed with box-drawing characters on its own lines, with a blank
            // line before and after the frame.
            Console.WriteLine("\n╭─ \n" +
                                  "│ Debug: \n" +
                                 "│ " + msg + " \n" +
                              "╰─ \n");
            Console.ForegroundColor = ConsoleColor.DarkMagenta;
        }
        public static void Info(string msg)
        {
            if (Level > LogLevel.Info)
                return;

            Console.ForegroundColor = ConsoleColor.DarkMagenta;
            Console.WriteLine("\n╭─ \n" +
                                  "│ Info: \n" +
                                 "│ " + msg + " \n" +
                              "╰─ \n");
            Console.ForegroundColor = ConsoleColor.DarkMagenta;
        }
        public static void Warn(string msg)
        {
            if (Level > LogLevel.Warn)
                return;

            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Console.WriteLine("\n╭─ \n" +
                                  "│ Warn: \n" +
                                 "│ " + msg + " \n" +
                              "╰─ \n");
            Console.ForegroundColor = ConsoleColor.DarkMagenta;
        }
        public static void Error(string msg)
        {
            if (Level > LogLevel.Error)
                return;

            Console.ForegroundColor = ConsoleColor.DarkRed;
            Console.WriteLine("\n╭─ \n" +
                                  "│ Error: \n" +
                                 "│ " + msg + " \n" +
                              "╰─ \n");
            Console.ForegroundColor = ConsoleColor.DarkMagenta;
        }
        public static void Crazy(string msg)
        {
            if (Level > LogLevel.Crazy)
                return;

            Console.ForegroundColor = ConsoleColor.DarkRed;
            // Unlike the other levels, this one writes through StringTools.WriteColored instead of
            // Console.WriteLine.
            StringTools.WriteColored("\n╭─ \n" +
                                  "│ Crazy: \n" +
                                 "│ " + msg + " \n" +
                              "╰─ \n");
            Console.ForegroundColor = ConsoleColor.DarkMagenta;
        }
    }
}
