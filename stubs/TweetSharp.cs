// Stand-in for the TweetSharp library, which no registry here serves: only the types and members
// that TwitterClass uses, doing Twitter's OAuth 1.0a PIN flow and its REST calls over HTTP, each
// request signed with HMAC-SHA1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

namespace TweetSharp
{
    public class OAuthRequestToken
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
    }

    public class OAuthAccessToken
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
    }

    public class TwitterResponse
    {
    }

    public class TwitterUser
    {
        public string Name { get; set; }
    }

    public class GetUserProfileOptions
    {
        public bool SkipStatus { get; set; }
        public bool IncludeEntities { get; set; }
    }

    public class SendTweetWithMediaOptions
    {
        public string Status { get; set; }
        public IDictionary<string, Stream> Images { get; set; }
    }

    public class TwitterService
    {
        private const string Api = "https://api.twitter.com";
        private static readonly HttpClient client = new HttpClient();

        private readonly string consumerKey;
        private readonly string consumerSecret;
        private string token;
        private string tokenSecret;

        public TwitterService(string consumerKey, string consumerSecret)
        {
            this.consumerKey = consumerKey;
            this.consumerSecret = consumerSecret;
        }

        public OAuthRequestToken GetRequestToken()
        {
            Dictionary<string, string> reply = ReadForm(this.Send(HttpMethod.Post, "/oauth/request_token",
                new Dictionary<string, string> { { "oauth_callback", "oob" } }, null, null, null));
            return new OAuthRequestToken { Token = reply["oauth_token"], TokenSecret = reply["oauth_token_secret"] };
        }

        public Uri GetAuthorizationUri(OAuthRequestToken requestToken)
        {
            return new Uri(Api + "/oauth/authorize?oauth_token=" + Uri.EscapeDataString(requestToken.Token));
        }

        // Returns at once; the callback runs later on a pool thread, with a null token when the
        // exchange failed.
        public void GetAccessToken(OAuthRequestToken requestToken, string verifier, Action<OAuthAccessToken, TwitterResponse> action)
        {
            Task.Run(() =>
            {
                OAuthAccessToken accessToken = null;
                try
                {
                    Dictionary<string, string> reply = ReadForm(this.Send(HttpMethod.Post, "/oauth/access_token",
                        new Dictionary<string, string> { { "oauth_verifier", verifier } }, requestToken.Token, requestToken.TokenSecret, null));
                    accessToken = new OAuthAccessToken { Token = reply["oauth_token"], TokenSecret = reply["oauth_token_secret"] };
                }
                catch (Exception)
                {
                }
                action(accessToken, new TwitterResponse());
            });
        }

        public void AuthenticateWith(string token, string tokenSecret)
        {
            this.token = token;
            this.tokenSecret = tokenSecret;
        }

        // Returns null when no profile comes back.
        public TwitterUser GetUserProfile(GetUserProfileOptions options)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "skip_status", options.SkipStatus ? "true" : "false" },
                { "include_entities", options.IncludeEntities ? "true" : "false" }
            };

            HttpResponseMessage response = this.Send(HttpMethod.Get, "/1.1/account/verify_credentials.json", parameters, this.token, this.tokenSecret, null);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            return new TwitterUser { Name = (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["name"] };
        }

        /// <summary>
        /// Returns nothing and throws when Twitter answers with an error status in this stub,
        /// unlike TweetSharp, whose call returns the posted status, or null with the error kept on
        /// the service's Response.
        /// </summary>
        public void SendTweetWithMedia(SendTweetWithMediaOptions options)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            content.Add(new StringContent(options.Status), "status");
            foreach (KeyValuePair<string, Stream> image in options.Images)
            {
                content.Add(new StreamContent(image.Value), "media[]", image.Key);
            }

            // A multipart body is not part of the OAuth signature.
            this.Send(HttpMethod.Post, "/1.1/statuses/update_with_media.json", new Dictionary<string, string>(), this.token, this.tokenSecret, content)
                .EnsureSuccessStatusCode();
        }

        // Parameters named oauth_* go into the Authorization header, the others into the query
        // string; all of them are signed.
        private HttpResponseMessage Send(HttpMethod method, string path, Dictionary<string, string> parameters, string token, string tokenSecret, HttpContent content)
        {
            SortedDictionary<string, string> signed = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
            signed["oauth_consumer_key"] = this.consumerKey;
            signed["oauth_nonce"] = Guid.NewGuid().ToString("N");
            signed["oauth_signature_method"] = "HMAC-SHA1";
            signed["oauth_timestamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            signed["oauth_version"] = "1.0";
            if (token != null)
            {
                signed["oauth_token"] = token;
            }

            string url = Api + path;
            string baseString = method.Method + "&" + Uri.EscapeDataString(url) + "&" + Uri.EscapeDataString(Join(signed, "&", ""));
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(Uri.EscapeDataString(this.consumerSecret) + "&" + Uri.EscapeDataString(tokenSecret ?? ""))))
            {
                signed["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseString)));
            }

            string query = Join(parameters.Where(p => !p.Key.StartsWith("oauth_")), "&", "");
            HttpRequestMessage request = new HttpRequestMessage(method, query.Length > 0 ? url + "?" + query : url);
            request.Headers.Authorization = new AuthenticationHeaderValue("OAuth", Join(signed.Where(p => p.Key.StartsWith("oauth_")), ", ", "\""));
            request.Content = content;
            return client.SendAsync(request).Result;
        }

        private static string Join(IEnumerable<KeyValuePair<string, string>> parameters, string separator, string quote)
        {
            return string.Join(separator, parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + quote + Uri.EscapeDataString(p.Value) + quote));
        }

        private static Dictionary<string, string> ReadForm(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result.Split('&').Select(p => p.Split('='))
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
        }
    }
}
