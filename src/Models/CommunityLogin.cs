/*
 * Maps a login identifier, marked as the data-annotations key, to a profile string.
 */
using System.ComponentModel.DataAnnotations;

namespace ZenlaLor.Models
{
    public class CommunityLogin
    {
        [Key] public string LoginIdentifier { get; set; }
        public string Profile { get; set; }
    }
}
