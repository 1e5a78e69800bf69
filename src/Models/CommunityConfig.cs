/*
 * Carries a banner alert string and two booleans, AllowPosting and AllowEntry.
 */
namespace ZenlaLor.Models
{
    public class CommunityConfig
    {
        public string CurrentBannerAlert { get; set; }
        public bool AllowPosting { get; set; }
        public bool AllowEntry { get; set; }
    }
}
