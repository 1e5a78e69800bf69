/*
 * Theme record exchanged as JSON with the themes API; each color field holds a ConsoleColor stored
 * as an int and cast back when applied.
 */
namespace ZenlaLor.Models;

public class LauncherTheme
{
    public string ThemeId { get; set; }
    public string ThemeName { get; set; }
    public string Creator { get; set; }
    public int ForegroundColor { get; set; }
    public int BackgroundColor { get; set; }
    public int CommunityForegroundColor { get; set; }
    public int CommunityBackgroundColor { get; set; }
    public int AlertColor { get; set; }
    public DateTime UpdatedAt { get; set; }

}
