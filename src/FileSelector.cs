/*
 * Lets the user pick a folder (SelectPath) or a file (SelectFile) by walking the file system in a
 * console menu, one directory level per screen. Both begin with a drive choice and then loop. Each
 * pass shows the current folder's entries as full paths with emoji markers and reads a
 * SelectResult from UiTools.SelectionChoice. Next goes into the highlighted entry, Back climbs to
 * the parent of OldFolder, and any other result finishes. OldFolder is the state carried between
 * passes: it names the folder whose listing is on screen, and on finish it becomes the returned
 * path.
 */
namespace ZenlaLor;

/// <summary>
/// Helper library for choosing folders and files in EQ apps.
/// </summary>
internal static class FileSelector
{
    /// <summary>
    /// Show user a folder selection and return their selected path.
    /// </summary>
    /// <returns></returns>
    public static string SelectPath()
    {
        Console.Clear();
        UiTools.WriteTitle();

        // Drive names carry a "💾 " prefix for display, so every use of Drive strips it to get a
        // root such as "C:\".
        var Drive = UiTools.SelectionChoice(DriveInfo.GetDrives().Select(A => "💾 " + A.Name).ToList(), "Choose a drive?").Content;
        // Entries are full paths from Directory.GetDirectories, so a selected Content can be
        // handed straight back to the file system.
        List<string> Directories = Directory.GetDirectories(Drive.Replace("💾 ", "")).ToList();
        var OldFolder = Drive.Replace("💾 ", "");

        var Chosen = false;
        while (!Chosen)
        {
            // A pass that keeps the listing sees entries already marked, so any old folder marker is
            // dropped before it is added; it is stripped again after selection.
            for (int I = 0; I < Directories.Count; I++)
            {
                Directories[I] = "📂 " + Directories[I].Replace("📂 ", "");
            }
            var Selection = UiTools.SelectionChoice(Directories, "Choose a folder [use ← and → to go in or out of a folder] and", "💾 " + OldFolder);
            // A null or empty Content is mapped to "/", the same text used as the placeholder
            // entry of an empty folder, so both are handled alike below.
            if (string.IsNullOrEmpty(Selection.Content)) Selection.Content = "/";
            Selection.Content = Selection.Content.Replace("📂 ", "");
            if (Selection.Result == Models.SelectResult.Next)
            {
                // If the folder can't be listed, for example because access is denied, Directories
                // and OldFolder keep their old values, so the next pass redraws the same folder.
                try
                {
                    Directories = Directory.GetDirectories(Selection.Content).ToList();
                    OldFolder = Selection.Content;
                    // An empty folder still needs one entry to show, so "/" is added; confirming
                    // on it returns OldFolder itself.
                    if (Directories.Count == 0) Directories.Add("/");
                }
                catch
                {
                    Console.Clear();
                    UiTools.WriteTitle();
                    EQCommunity.WriteContent("You can't access this folder! xp (press any key to go back)");
                    UiTools.InputBox();
                }
            }
            else if (Selection.Result == Models.SelectResult.Back)
            {
                // Back trims the last path segment, e.g. "C:\Games\EQ" becomes "C:\Games"; "/" is
                // tried when there is no backslash.
                var Index = OldFolder.LastIndexOf("\\");
                if (Index == -1) Index = OldFolder.LastIndexOf("/");

                // With no separator at all, browsing falls back to the drive root.
                if (Index == -1)
                {
                    OldFolder = Drive.Replace("💾 ", "");
                    // Unlike Next, this listing is not inside a try block, so an exception from
                    // GetDirectories leaves SelectPath.
                    Directories = Directory.GetDirectories(OldFolder).ToList();
                    if (Directories.Count == 0) Directories.Add("/");
                }
                else
                {
                    // Trimming to a root drops its separator: "C:\Games" becomes "C:", and the
                    // next line turns that into "C:/". Backing out of "C:/" finds the "/" at index
                    // 2 and gives "C:/" again, so Back stays at the root. On Unix, "/home" trims
                    // to "" and becomes "/".
                    OldFolder = OldFolder[..Index];

                    if (!OldFolder.Contains("\\") && !OldFolder.Contains("/")) OldFolder += "/";

                    Directories = Directory.GetDirectories(OldFolder).ToList();

                    if (Directories.Count == 0) Directories.Add("/");
                }
            }
            else
            {
                // Confirming returns the highlighted entry itself, or the folder being browsed when
                // only the "/" placeholder is there.
                if (Selection.Content != "/") OldFolder = Selection.Content;
                Chosen = true;
                // continue ends the loop here because Chosen is now true.
                continue;
            }
        }
        return OldFolder;
    }

    /// <summary>
    /// Shows the user a selection menu to select a file.
    /// </summary>
    /// <param name="Subtitle"></param>
    /// <returns></returns>
    public static string SelectFile(string Subtitle = null)
    {
        // Follows the same navigation as SelectPath. The difference is that each listing is
        // folders followed by files, with files marked "📄 ", and finishing succeeds only on a
        // file.
        Console.Clear();
        UiTools.WriteTitle();

        List<string> Drives = DriveInfo.GetDrives().Select(A => "💾 " + A.Name).ToList();

        // Subtitle is used as the drive prompt and as the start of every folder prompt.
        if (Subtitle == null) Subtitle = "Choose a file";

        var Drive = UiTools.SelectionChoice(Drives, Subtitle).Content;
        List<string> DirectoriesAndFiles = Directory.GetDirectories(Drive.Replace("💾 ", "")).ToList();
        DirectoriesAndFiles.AddRange(Directory.GetFiles(Drive.Replace("💾 ", "")).Select(A => "📄 " + A));
        var OldFolder = Drive.Replace("💾 ", "");

        var Chosen = false;
        while (!Chosen)
        {
            for (int I = 0; I < DirectoriesAndFiles.Count; I++)
            {
                // Every entry gets the folder marker on each pass, files included, so a file reads
                // "📂 📄 " plus its path; both markers are removed after selection.
                DirectoriesAndFiles[I] = "📂 " + DirectoriesAndFiles[I].Replace("📂 ", "");
            }
            var Selection = UiTools.SelectionChoice(DirectoriesAndFiles, Subtitle + " [use ← and → to go in or out of a folder] and", "💾 " + OldFolder);
            if (string.IsNullOrEmpty(Selection.Content)) Selection.Content = "/";
            Selection.Content = Selection.Content.Replace("📂 ", "");
            Selection.Content = Selection.Content.Replace("📄 ", "");
            if (Selection.Result == Models.SelectResult.Next)
            {
                try
                {

                    // Going into a file makes GetDirectories throw, which lands in the catch below
                    // and shows the access message.
                    DirectoriesAndFiles = Directory.GetDirectories(Selection.Content).ToList();
                    DirectoriesAndFiles.AddRange(Directory.GetFiles(Selection.Content).Select(A => "📄 " + A));
                    OldFolder = Selection.Content;
                    if (DirectoriesAndFiles.Count == 0) DirectoriesAndFiles.Add("/");
                }
                catch
                {
                    Console.Clear();
                    UiTools.WriteTitle();
                    EQCommunity.WriteContent("You can't access this folder! xp (press any key to go back)");
                    UiTools.InputBox();
                }
            }
            else if (Selection.Result == Models.SelectResult.Back)
            {
                var Index = OldFolder.LastIndexOf("\\");
                if (Index == -1) Index = OldFolder.LastIndexOf("/");

                if (Index == -1)
                {
                    OldFolder = Drive.Replace("💾 ", "");
                    DirectoriesAndFiles = Directory.GetDirectories(OldFolder).ToList();
                    DirectoriesAndFiles.AddRange(Directory.GetFiles(OldFolder).Select(A => "📄 " + A));
                    if (DirectoriesAndFiles.Count == 0) DirectoriesAndFiles.Add("/");
                }
                else
                {
                    OldFolder = OldFolder[..Index];

                    if (!OldFolder.Contains("\\") && !OldFolder.Contains("/")) OldFolder += "/";

                    DirectoriesAndFiles = Directory.GetDirectories(OldFolder).ToList();
                    DirectoriesAndFiles.AddRange(Directory.GetFiles(OldFolder).Select(A => "📄 " + A));

                    if (DirectoriesAndFiles.Count == 0) DirectoriesAndFiles.Add("/");
                }
            }
            else
            {
                // The pick must equal one of the exact paths GetFiles returns for the current
                // folder. A folder or the "/" placeholder fails, and after the popup the same
                // listing is drawn again.
                if (!Directory.GetFiles(OldFolder).Contains(Selection.Content))
                {
                    UiTools.Popup("Must select a file!");
                    continue;
                }

                // OldFolder now holds the chosen file's full path, which is returned.
                OldFolder = Selection.Content;
                Chosen = true;
                continue;
            }
        }
        return OldFolder;
    }
}
