/*
 * Assigns the user to split-test groups. Setup runs first: it downloads the server's default
 * groups, carrying on if that fails, and settles a data-collection id, which is NoCollection, the
 * id cached in Config, or one newly registered with the server. GetGroup answers from the default
 * groups before anything else, asks the server only when data collection is on, and turns a
 * missing or failed answer into a NotFound group.
 */
using ZenlaLor.Models;
using System.Linq;

namespace ZenlaLor
{
    internal static class SplitTesting
    {
        /// <summary>
        /// Set by Setup; it stays null until Setup has run, and is copied into groups built from
        /// defaults.
        /// </summary>
        static string? DataCollectionId;
        static List<DefaultGroup>? DefaultGroups;

        public async static Task Setup()
        {
            try
            {
                DefaultGroups = await Networking.Get<List<DefaultGroup>>("api/data/groups");
            }
            catch
            {
                Console.WriteLine("Failed to download default groups! Continuing anyway...");
            }

            if (!Config.GetBool("DataCollection"))
            {
                DataCollectionId = "NoCollection";
                return;
            }
            if (String.IsNullOrEmpty(Config.GetString("DataCollectionId")))
            {
                try
                {
                    var response = await Networking.Get<DataCollectionRegister>("api/data/self", false);
                    var id = response.Identify;
                    Config.SetString("DataCollectionId", id);
                    DataCollectionId = id;
                }
                catch
                {
                    DataCollectionId = "NoCollection";
                    Console.Clear();
                    UiTools.WriteTitle();
                    Console.WriteLine("Failed to set up Data Collection! Press any key to continue on defaults");
                    UiTools.InputBox();
                }
            }
            else
            {
                DataCollectionId = Config.GetString("DataCollectionId");
            }
        }
        /// <summary>
        /// Returns the default group whose Test matches, or null. A failed download leaves
        /// DefaultGroups null, and it is then replaced with an empty list so the lookup simply
        /// finds nothing.
        /// </summary>
        static DefaultGroup? GetDefault(string Test)
        {
            try
            {
                if (DefaultGroups == null)
                {
                    DefaultGroups = new();
                }
                if (DefaultGroups.FirstOrDefault(A => A.Test == Test) == null)
                {
                    return null;
                }

                else
                {
                    return DefaultGroups.FirstOrDefault(A => A.Test == Test)!;
                }
            } catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the group the user is in for the Test named by 'Test'.
        /// </summary>
        public async static Task<SplitTestGroup> GetGroup(string Test)
        {
            // A default group wins even when data collection is off and is marked General. Only
            // without one do the collection setting or the server decide.
            DefaultGroup? Default = GetDefault(Test);

            if (Default != null)
            {
                return new SplitTestGroup
                {
                    DataCollectionId = DataCollectionId!,
                    Name = Default.Name,
                    Test = Test,
                    Type = GroupType.General,
                };
            }

            if (!Config.GetBool("DataCollection"))
            {
                return new SplitTestGroup
                {
                    Type = GroupType.NotFound,
                };
            }
            try
            {
                var response = await Networking.Get<SplitTestGroup>("api/data/group?Test="+Test);
                if (response == null)
                {
                    return new SplitTestGroup()
                    {
                        Type = GroupType.NotFound,
                    };
                }
                return response;
            } catch
            {
                return new SplitTestGroup()
                {
                    Type = GroupType.NotFound
                };
            }
        }


    }
}
