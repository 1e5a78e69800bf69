namespace ZenlaLor.Models
{
    /// <summary>
    /// Launcher settings fetched at startup. When startup is blocked, StartupError gives the
    /// reason.
    /// </summary>
    public class LauncherConfig
    {
        public bool AllowStartup { get; set; }
        public string StartupError { get; set; }
        public string BannerMessage { get; set; }
    }
}
