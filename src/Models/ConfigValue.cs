/*
 * A single setting that pairs a config name with its string value.
 */
namespace ZenlaLor.Models
{
    public class ConfigValue
    {
        public string Config { get; set; }
        public string Value { get; set; }
    }
}
