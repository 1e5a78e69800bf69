/*
 * A message record with sender and recipient ids, optional links to a post, message or mention,
 * flags for read, reply, report and mention, a send time and text.
 */
namespace ZenlaLor.Models
{
    public class CommunityMessage
    {
        public string MessageId { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string FromPost { get; set; }
        public string FromMessage { get; set; }
        public string MentionedIn { get; set; }
        public bool Read { get; set; }
        public bool CanReply { get; set; }
        public bool IsReport { get; set; }
        public bool IsMention { get; set; }
        public DateTime SentTime { get; set; }
        public string Content { get; set; }
    }
}
