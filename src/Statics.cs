namespace ZenlaLor
{
    internal static class Statics
    {
        public static bool LogNetworkError = false;

        /// <summary>
        /// Launcher version string.
        /// </summary>
        public static string Version = "2.7";
        
    }
}
