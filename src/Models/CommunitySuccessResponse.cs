/*
 * Wraps an item of any type T with a success flag and error text.
 */
namespace ZenlaLor.Models
{
    public class CommunitySuccessResponse<T>
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public T Item { get; set; }
    }
 }
