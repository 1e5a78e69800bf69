/*
 * Writes byte content to a named file inside the configured DataPath folder, removing any existing
 * file of that name before the new one is created.
 */
namespace ZenlaLor
{
    static class Files
    {
        public static void DeleteIfExisting(string FileName)
        {
            // The name is joined to DataPath with a backslash, so FileName is a path relative to
            // that folder.
            string DataPath = Config.GetString("DataPath");

            if (File.Exists(DataPath + "\\" + FileName))
                File.Delete(DataPath + "\\" + FileName);
        }
        public static async Task Save(string FileName, byte[] Content)
        {
            DeleteIfExisting(FileName);
            string DataPath = Config.GetString("DataPath");

            using (FileStream FS = File.Create(DataPath + "\\" + FileName))
            {
                await FS.WriteAsync(Content);
                FS.Close();
                await FS.DisposeAsync();
            }
        }
    }
}
