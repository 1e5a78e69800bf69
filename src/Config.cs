using System.Text.Json;
using ZenlaLor.Models;

namespace ZenlaLor
{
    /// <summary>
    /// The launcher's saved settings: a JSON list of ConfigValue in %AppData%\EpicQuest, the
    /// folder that also holds LocalBuilds.json. Every Set writes the file at once.
    /// </summary>
    internal static class Config
    {
        static string DataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EpicQuest\\";
        static string SettingsFile = DataPath + "Settings.json";

        /// <summary>
        /// Creates the folder, its Temp subfolder, the settings file and LocalBuilds.json, each
        /// only when missing.
        /// </summary>
        public static void Setup()
        {
            Directory.CreateDirectory(DataPath + "Temp");
            if (!File.Exists(SettingsFile))
                File.WriteAllText(SettingsFile, "[]");
            if (!File.Exists(DataPath + "LocalBuilds.json"))
                File.WriteAllText(DataPath + "LocalBuilds.json", "[]");
        }

        /// <summary>
        /// The settings file's raw text.
        /// </summary>
        public static string ReadBase()
        {
            return File.ReadAllText(SettingsFile);
        }

        static List<ConfigValue> Read()
        {
            string Text = ReadBase();
            if (Text.TrimStart().StartsWith("["))
                return JsonSerializer.Deserialize<List<ConfigValue>>(Text);

            // Save data of an older launcher: one Name:Value a line, split at the first ':' only,
            // so a value like C:\Games keeps its colon.
            return Text.Split('\n').Where(A => A.Contains(":")).Select(A => new ConfigValue
            {
                Config = A[..A.IndexOf(':')],
                Value = A[(A.IndexOf(':') + 1)..].TrimEnd('\r')
            }).ToList();
        }

        static void Write(List<ConfigValue> Values)
        {
            File.WriteAllText(SettingsFile, JsonSerializer.Serialize(Values));
        }

        /// <summary>
        /// "" for a name never set.
        /// </summary>
        public static string GetString(string Name)
        {
            return Read().FirstOrDefault(A => A.Config == Name)?.Value ?? "";
        }

        public static void SetString(string Name, string Value)
        {
            List<ConfigValue> Values = Read();
            Values.RemoveAll(A => A.Config == Name);
            Values.Add(new ConfigValue { Config = Name, Value = Value });
            Write(Values);
        }

        public static bool GetBool(string Name)
        {
            return GetString(Name) == "True";
        }

        public static void SetBool(string Name, bool Value)
        {
            SetString(Name, Value.ToString());
        }

        /// <summary>
        /// Rewrites an older launcher's save data in the JSON format, keeping every value.
        /// </summary>
        public static void Update()
        {
            Write(Read());
        }

        /// <summary>
        /// Forgets every stored value.
        /// </summary>
        public static void Clear()
        {
            Write(new List<ConfigValue>());
        }
    }
}
