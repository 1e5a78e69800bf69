/*
 * Pairs a test name with a group name, both held as strings.
 */
namespace ZenlaLor.Models;

public class DefaultGroup
{
    public string Test { get; set; }
    public string Name { get; set; }
}
