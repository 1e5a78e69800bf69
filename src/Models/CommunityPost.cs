/*
 * A post record holding its id, the creator's id, title, content, posting date and like count.
 */
namespace ZenlaLor.Models
{
    public class CommunityPost
    {
        public string CommunityPostId { get; set; }
        public string CreatorId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public DateTime PostDate { get; set; }
        public int LikeCount { get; set; }
    }
}
