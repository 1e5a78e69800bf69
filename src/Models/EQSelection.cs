/*
 * A menu pick: the chosen text and how it ended, confirmed, Next (→) or Back (←).
 */
namespace ZenlaLor.Models;

public enum SelectResult
{
    Success,
    Next,
    Back
}
public class Selection
{
    public string Content { get; set; }
    public SelectResult Result { get; set; }
}
