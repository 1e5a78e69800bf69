/*
 * A user profile: id, name, bio, pronouns, emoji, and flags for write bans, moderator and admin
 * roles and direct messages.
 */
namespace ZenlaLor.Models
{
    public class CommunityProfile
    {
        public string ProfileId { get; set; }
        public string Username { get; set; }
        public string Bio { get; set; }
        /// <summary>
        /// Pronouns start as "none" rather than null, and direct messages start allowed, until
        /// something sets them otherwise.
        /// </summary>
        public string Pronouns { get; set; } = "none";
        public string Emoji { get; set; }
        public bool IsWriteBanned { get; set; }
        public bool IsModerator { get; set; }
        public bool IsAdmin { get; set; }
        public bool AllowDirectMessages { get; set; } = true;
    }
}
