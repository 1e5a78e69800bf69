/*
 * Shows a sample download error through GameDownload's error check, then returns to the main menu
 * through Program.Main.
 */
namespace ZenlaLor
{
    internal static class Tests
    {
        public static void TestDownload()
        {
            GameDownload.ErrorString = "This is what an error would look like in the game download / file extract area (you found the secret button on Main Menu!!)";
            GameDownload.CheckError();
            Program.Main(new string[0]);
        }
    }
}
