/*
 * Logs a user into Facebook through an embedded browser and posts a rendered snapshot of the
 * program with a message to that user's photos. Initialize points the browser at the OAuth dialog,
 * asking for a token in the redirect. WebLogin_Navigated watches each page the browser reaches,
 * takes the token from the address fragment, reads the user's name from the Graph API and, on the
 * dispatcher, renders a preview image and reports success to the hosting window. Share needs that
 * token; it renders a fresh image carrying the profile name, uploads it with the text, then closes
 * the window. Failures during login and upload are caught and dropped without notice.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using Newtonsoft.Json.Linq;

namespace ValvoLio.Share
{
    public class FacebookClass : SocialMediaClass
    {
        private const string AppId = "YOUR_FACEBOOK_APP_ID";
        private const string RedirectUri = "https://www.facebook.com/connect/login_success.html";
        private const string GraphApi = "https://graph.facebook.com/";

        /// <summary>
        /// Static, so one HttpClient serves every instance and every request.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Stays null until a redirect carrying a token arrives; Share run before that makes
        /// StringContent throw on the null, so nothing is posted but the window still closes.
        /// </summary>
        private string accessToken;

        public override void Initialize(WebBrowser wb)
        {
            try
            {
                this.webBrowser = wb;

                // The login dialog returns the access token in the redirect address.
                webBrowser.Navigate("https://www.facebook.com/dialog/oauth?client_id=" + AppId
                    + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri) + "&response_type=token&scope=publish_actions");
            }
            catch (Exception)
            {
            }
        }

        public override void WebLogin_Navigated(object sender, NavigationEventArgs e)
        {
            try
            {
                // The handler runs for every page, so only the redirect carrying a token gets past
                // this check; a null Uri throws and is swallowed.
                if (e.Uri.Fragment.Contains("access_token="))
                {
                    // For a fragment "#access_token=abc&expires_in=3600", the first split leaves
                    // "abc&expires_in=3600" and the second keeps "abc".
                    accessToken = e.Uri.Fragment.Split(new string[] { "access_token=" }, StringSplitOptions.None)[1].Split('&')[0];

                    // Result blocks the handler's thread until Facebook answers.
                    string me = client.GetStringAsync(GraphApi + "me?fields=name&access_token=" + accessToken).Result;
                    userName = (string)JObject.Parse(me)["name"];

                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        // A null name renders the snapshot without the header strip.
                        imagePath = GetShareImageClass.GetShareImagePath(null);

                        // If the file is missing the window is never told, and login looks
                        // stalled.
                        if (File.Exists(imagePath))
                        {
                            LoginSucceed(userName);
                        }
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Empty on purpose: all login work happens as each navigation completes.
        /// </summary>
        public override void WebLogin_LoadCompleted(object sender, NavigationEventArgs e)
        {
        }

        public override void Share(string ProfileName, string PostText)
        {
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                try
                {
                    imagePath = GetShareImageClass.GetShareImagePath(ProfileName);

                    if (File.Exists(imagePath))
                    {
                        // The stream stays open until the upload has finished, because it is
                        // disposed only after PostAsync's Result returns.
                        using (FileStream stream = new FileStream(imagePath, FileMode.Open))
                        {
                            MultipartFormDataContent content = new MultipartFormDataContent();
                            content.Add(new StringContent(accessToken), "access_token");
                            content.Add(new StringContent(PostText), "message");
                            content.Add(new StreamContent(stream), "source", Path.GetFileName(imagePath));
                            // A non-success status throws here and is caught below, so a rejected
                            // post looks the same as a sent one.
                            client.PostAsync(GraphApi + "me/photos", content).Result.EnsureSuccessStatusCode();
                        }
                    }
                }
                catch (Exception)
                {
                }
            });

            // Runs whatever the upload's outcome.
            CloseWindow();
        }
    }
}
