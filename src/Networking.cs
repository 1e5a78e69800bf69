/*
 * Wraps one shared HttpClient for calls to a base address held in ApiUrl, returning raw strings,
 * JSON-deserialized objects or files saved under Temp. The string and generic Get overloads can
 * consult an in-memory list of responses keyed by the relative URL, so both overloads share
 * entries for the same path. GetCached reports a miss as an empty string, and SetCache inserts or
 * refreshes entries. The generic Get and both Post overloads attach optional headers read from
 * Config. ApiUrl must be set before any relative call, since it is prefixed by plain string
 * concatenation.
 */
using ZenlaLor.Models;
using System.Net.Http.Headers;
using System.Text.Json;

namespace ZenlaLor
{
    internal static class Networking
    {
        /// <summary>
        /// One client instance is reused for every request this class makes.
        /// </summary>
        static HttpClient Client = new HttpClient();
        /// <summary>
        /// Created lazily by whichever of GetCached or SetCache runs first; entries are refreshed
        /// in place and never removed.
        /// </summary>
        static List<CachedRequest>? CachedRequests;
        public static string ApiUrl;
        public static async Task<string> Get(string Url, bool Cache = false)
        {
            if (Cache)
            {
                string? Cached = GetCached(Url);
                if (!string.IsNullOrEmpty(Cached))
                    return Cached;
            }

            string Value = await Client.GetStringAsync(ApiUrl + Url);

            // Only successful fetches reach this point, because GetStringAsync throws on a
            // non-success status, so failures are never cached.
            if (Cache)
                SetCache(Url, Value);

            return Value;
        }

        static void SetCache(string Url, string Response)
        {
            if (CachedRequests == null)
                CachedRequests = new();

            // Lookup is by exact string, so the same path written differently, such as with
            // reordered query parameters, gets its own entry.
            CachedRequest? Found = CachedRequests.FirstOrDefault(A => A.URL == Url);
            if (Found != null)
            {
                Found.Response = Response;
                Found.LastUpdate = DateTime.Now;
                return;
            }

            CachedRequests.Add(new()
            {
                LastUpdate = DateTime.Now,
                Response = Response,
                URL = Url
            });
        }

        /// <summary>
        /// Both callers treat an empty string as a cache miss.
        /// </summary>
        static string? GetCached(string Url)
        {
            if (CachedRequests == null)
            {
                CachedRequests = new();
                return "";
            }

            CachedRequest? Found = CachedRequests.FirstOrDefault(A => A.URL == Url);

            if (Found != null)
                if ((DateTime.Now - Found.LastUpdate).TotalMinutes < 10)
                    return Found.Response;

            return "";
        }

        /// <summary>
        /// Uses the given base instead of ApiUrl and skips both the cache and the Config headers.
        /// </summary>
        public static async Task<string> Get(string Base, string Url)
        {
            return await Client.GetStringAsync(Base + Url);
        }

        public static async Task<T> Get<T>(string Url, bool Cache = false)
        {
            if (Cache)
            {
                string? Cached = GetCached(Url);
                if (!string.IsNullOrEmpty(Cached))
                    return JsonSerializer.Deserialize<T>(Cached);
            }

            HttpRequestMessage Message = new HttpRequestMessage(HttpMethod.Get, ApiUrl + Url);

            // Each header is sent only when its Config value is non-empty.
            if (!string.IsNullOrEmpty(Config.GetString("EQCommunityLoginIdentifier")))
                Message.Headers.Add("EqProfileLogin", Config.GetString("EQCommunityLoginIdentifier"));

            if (!string.IsNullOrEmpty(Config.GetString("DataCollectionId")))
                Message.Headers.Add("DataCollectionId", Config.GetString("DataCollectionId"));

            HttpResponseMessage Response = await Client.SendAsync(Message);
            // A 204 response yields default(T) and is not cached, so the next cached call goes to
            // the network again.
            if (Response.StatusCode == System.Net.HttpStatusCode.NoContent)
                return default(T);

            string Result = await Response.Content.ReadAsStringAsync();
            // Deserialization runs before caching, so a body that fails to parse throws and is
            // never stored.
            T Out = JsonSerializer.Deserialize<T>(Result);

            if (Cache)
                SetCache(Url, Result);

            return Out;
        }

        public static async Task<T> Post<T>(string Url, string PostData)
        {
            MultipartFormDataContent Content = new MultipartFormDataContent();

            // The text travels as a single multipart form field named "Content".
            Content.Add(new StringContent(PostData), "Content");
            return await Post<T>(Url, Content);
        }

        public static async Task<T> Post<T>(string Url, MultipartFormDataContent Content)
        {
            HttpRequestMessage Message = new HttpRequestMessage(HttpMethod.Post, ApiUrl + Url);
            Message.Content = Content;

            if (!string.IsNullOrEmpty(Config.GetString("EQCommunityLoginIdentifier")))
                Message.Headers.Add("EqProfileLogin", Config.GetString("EQCommunityLoginIdentifier"));

            if (!string.IsNullOrEmpty(Config.GetString("DataCollectionId")))
                Message.Headers.Add("DataCollectionId", Config.GetString("DataCollectionId"));

            HttpResponseMessage Response = await Client.SendAsync(Message);
            if (Response.StatusCode == System.Net.HttpStatusCode.NoContent)
                return default(T);

            // Post responses never enter the cache.
            return JsonSerializer.Deserialize<T>(await Response.Content.ReadAsStringAsync());
        }

        public static async Task DownloadFile(string URL, string FileName)
        {
            Console.Clear();
            Console.WriteLine("Downloading " + FileName + "...");
            // The URL is relative to ApiUrl, whereas DownloadFileFull below takes an absolute URL.
            byte[] File = await Client.GetByteArrayAsync(ApiUrl + URL);
            await Files.Save("Temp\\" + FileName, File);
        }

        public static async Task DownloadFileFull(string URL, string FileName)
        {
            Console.Clear();
            Console.WriteLine("Downloading " + FileName + "...");
            byte[] File = await Client.GetByteArrayAsync(URL);
            await Files.Save("Temp\\" + FileName, File);
        }
    }
}
