// Stand-in for the NetDimension Weibo SDK, which no registry here serves: only the types and
// members that WeiboClass uses, doing Weibo's OAuth 2 authorization-code flow and its REST calls
// over HTTP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;

using Newtonsoft.Json.Linq;

using NetDimension.Weibo.Interface.Dynamic;
using NetDimension.Weibo.Interface.Entity;

namespace NetDimension.Weibo
{
    public class OAuth
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly string appKey;
        private readonly string appSecret;
        private readonly string callbackUrl;
        private string accessToken;

        public OAuth(string appKey, string appSecret, string callbackUrl)
        {
            this.appKey = appKey;
            this.appSecret = appSecret;
            this.callbackUrl = callbackUrl;
        }

        public string GetAuthorizeURL()
        {
            return "https://api.weibo.com/oauth2/authorize?client_id=" + Uri.EscapeDataString(this.appKey)
                + "&redirect_uri=" + Uri.EscapeDataString(this.callbackUrl) + "&response_type=code";
        }

        // Keeps the access token, which every Client made from this object then sends.
        public void GetAccessTokenByAuthorizationCode(string code)
        {
            FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "client_id", this.appKey },
                { "client_secret", this.appSecret },
                { "grant_type", "authorization_code" },
                { "code", code },
                { "redirect_uri", this.callbackUrl }
            });
            HttpResponseMessage response = client.PostAsync("https://api.weibo.com/oauth2/access_token", form).Result;
            response.EnsureSuccessStatusCode();
            this.accessToken = (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["access_token"];
        }

        // GET without content, POST with it; the reply's JSON object comes back.
        internal JObject Request(string path, HttpContent content)
        {
            HttpRequestMessage request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, "https://api.weibo.com/2/" + path);
            request.Headers.Authorization = new AuthenticationHeaderValue("OAuth2", this.accessToken);
            request.Content = content;
            HttpResponseMessage response = client.SendAsync(request).Result;
            response.EnsureSuccessStatusCode();
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }
    }

    public class Client
    {
        public Client(OAuth oauth)
        {
            this.API = new APIs(oauth);
        }

        public APIs API { get; private set; }
    }

    public class APIs
    {
        public APIs(OAuth oauth)
        {
            this.Dynamic = new DynamicAPIs(oauth);
            this.Entity = new EntityAPIs(oauth);
        }

        public DynamicAPIs Dynamic { get; private set; }
        public EntityAPIs Entity { get; private set; }
    }
}

namespace NetDimension.Weibo.Interface.Dynamic
{
    public class DynamicAPIs
    {
        public DynamicAPIs(OAuth oauth)
        {
            this.Account = new AccountInterface(oauth);
            this.Users = new UsersInterface(oauth);
        }

        public AccountInterface Account { get; private set; }
        public UsersInterface Users { get; private set; }
    }

    public class AccountInterface
    {
        private readonly OAuth oauth;

        public AccountInterface(OAuth oauth)
        {
            this.oauth = oauth;
        }

        public dynamic GetUID()
        {
            return this.oauth.Request("account/get_uid.json", null);
        }
    }

    public class UsersInterface
    {
        private readonly OAuth oauth;

        public UsersInterface(OAuth oauth)
        {
            this.oauth = oauth;
        }

        // Takes the uid as GetUID gives it (a JSON value) or as text.
        public dynamic Show(object uid)
        {
            return this.oauth.Request("users/show.json?uid=" + Uri.EscapeDataString(uid.ToString()), null);
        }
    }
}

namespace NetDimension.Weibo.Interface.Entity
{
    public class EntityAPIs
    {
        public EntityAPIs(OAuth oauth)
        {
            this.Statuses = new StatusInterface(oauth);
        }

        public StatusInterface Statuses { get; private set; }
    }

    public class StatusInterface
    {
        private readonly OAuth oauth;

        public StatusInterface(OAuth oauth)
        {
            this.oauth = oauth;
        }

        public void Upload(string status, byte[] pic, float lat, float @long)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            content.Add(new StringContent(status), "status");
            content.Add(new ByteArrayContent(pic), "pic", "pic.png");
            content.Add(new StringContent(lat.ToString(CultureInfo.InvariantCulture)), "lat");
            content.Add(new StringContent(@long.ToString(CultureInfo.InvariantCulture)), "long");
            this.oauth.Request("statuses/upload.json", content);
        }
    }
}
