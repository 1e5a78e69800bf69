/*
 * Describes one selectable game build: display name, manifest, description, local-install details,
 * server executable and API server URL.
 */
namespace ZenlaLor.Models
{
    public class GameVersion
    {
        public string FriendlyName { get; set; }
        public string Manifest { get; set; }
        public string Description { get; set; }
        public bool Local { get; set; }
        public string LocalPath { get; set; }
        public string ServerEXE { get; set; }
        public string ApiServerURL { get; set; }
        /// <summary>
        /// Executable has a default file name that is used whenever nothing else sets it.
        /// </summary>
        public string Executable { get; set; } = "RecRoom.exe";
    }
}
