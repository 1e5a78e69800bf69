/*
 * A split-test group assignment with its data-collection id, type, test and name; GroupType tells
 * a found group from a missing one.
 */
namespace ZenlaLor.Models
{
    public enum GroupType
    {
        /// <summary>
        /// NotFound is first and so zero, which makes it the default value of Type.
        /// </summary>
        NotFound,
        General
    }
    public class SplitTestGroup
    {
        public string DataCollectionId { get; set; }
        public GroupType Type { get; set; }
        public string Test { get; set; }
        public string Name { get; set; }
    }
}
