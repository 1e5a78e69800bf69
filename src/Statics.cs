/*
 * Holds mutable process-wide values read across the launcher: a network-error logging flag, the
 * version string and the colours of the active theme.
 */
namespace ZenlaLor
{
    internal static class Statics
    {
        public static bool LogNetworkError = false;

        public static string Version = "2.7";

        // Theme colours, starting at the dark default theme's values (Themes.DefaultTheme).
        public static ConsoleColor ForegroundColor = ConsoleColor.Red;
        public static ConsoleColor BackgroundColor = ConsoleColor.Black;
        public static ConsoleColor CommunityForegroundColor = ConsoleColor.Magenta;
        public static ConsoleColor CommunityBackgroundColor = ConsoleColor.Black;
        public static ConsoleColor AlertColor = ConsoleColor.Yellow;
        
    }
}
