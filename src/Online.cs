namespace ZenlaLor;

/// <summary>
/// Class to handle Epic Quest online.
/// </summary>
internal static class Online
{
    /// <summary>
    /// Starts EpicQuest online features.
    /// </summary>
    public static void EqOnline()
    {
        Console.Clear();
        UiTools.WriteTitle("🦊 EQ online");
        Console.WriteLine("Loading...");

        // first check if user is logged in
        if (string.IsNullOrEmpty(Config.GetString("EQCommunityLoginIdentifier")))
        {
            UiTools.Popup("🙀 You must be logged into EpicQuest community to access this feature.");
            // Returning to the menu goes through a fresh Program.Main call, so each visit nests a
            // deeper call on the stack.
            Program.Main(new string[0]);
            return;
        }

        // Logged-in users get this popup and are sent back to the main menu.
        UiTools.Popup("I didn't finish this");
        Program.Main(new string[0]);
        return;

    }
}
