/*
 * Holds a URL, the response text stored for it and when it was last updated.
 */
using System;

namespace ZenlaLor.Models
{
    internal class CachedRequest
    {
        public string URL { get; set; }
        public string Response { get; set; }
        public DateTime LastUpdate { get; set; }
    }
}
