/*
 * Pairs an alert message with a 64-bit numeric alert id.
 */
namespace ZenlaLor.Models
{
    public class CurrentAlert
    {
        public long AlertId { get; set; }
        public string Message { get; set; }
    }
}
