/*
 * Signs in to Weibo with the NetDimension.Weibo OAuth client inside the window's embedded browser
 * and posts a status with an image. Initialize opens the authorization page. When a navigated URL
 * carries code=, WebLogin_Navigated exchanges that code for a token held in the shared OAuth
 * object, reads the user's name and signs in on the UI thread. Share builds a new Client from the
 * same OAuth object to upload the image. After each loaded page, a script is injected that
 * silences the page's script errors.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Navigation;
using System.IO;

using NetDimension.Weibo;
using NetDimension.Weibo.Interface.Dynamic;

namespace ValvoLio.Share
{
    public class WeiboClass : SocialMediaClass
    {
        private string AppKey = "YOUR_WEIBO_APP_KEY";
        private string AppSecret = "YOUR_WEIBO_APP_SECRET";
        /// <summary>
        /// The authorization code comes back on a navigation whose URL carries code=, which
        /// WebLogin_Navigated watches for.
        /// </summary>
        private string CallbackUrl = "http://www.weibo.com";
        /// <summary>
        /// OAuth state from Initialize; it holds the access token after the code exchange, and
        /// every Client here is built from it.
        /// </summary>
        private OAuth o;

        public override void Initialize(WebBrowser wb)
        {
            try
            {
                this.webBrowser = wb;

                o = new OAuth(AppKey, AppSecret, CallbackUrl);

                string url = o.GetAuthorizeURL();
                webBrowser.Navigate(url);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// For a URL carrying code=, exchanges the code, fetches the user's id and then name, and
        /// on the UI thread signs in only if a snapshot image exists; any failure is swallowed.
        /// </summary>
        public override void WebLogin_Navigated(object sender, NavigationEventArgs e)
        {
            try
            {
                if (e.Uri.AbsoluteUri.Contains("code="))
                {
                    // parts[1] is the text after the first code=; if nothing follows it the index
                    // throws and the catch ends the login.
                    var parts = e.Uri.AbsoluteUri.Split(new string[] { "code=" }, StringSplitOptions.RemoveEmptyEntries);
                    o.GetAccessTokenByAuthorizationCode(parts[1]);

                    var c = new Client(o);

                    var uid = c.API.Dynamic.Account.GetUID().uid;
                    userName = c.API.Dynamic.Users.Show(uid).name;

                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        imagePath = GetShareImageClass.GetShareImagePath(null);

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
        /// After each page loads, adds a script whose onerror handler returns true, which stops the
        /// page's script errors from being reported.
        /// </summary>
        public override void WebLogin_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {

                WebBrowser wb = sender as WebBrowser;

                if (wb == null || wb.Document == null) { return; }
                dynamic doc = wb.Document;
                // Pages that are not fully loaded are skipped.
                if (doc.readyState != "complete") { return; }


                var head = doc.createElement(@"script");
                head.type = "text/javascript";
                head.text = "window.onerror = function(msg,url,line){return true;}";
                doc.head.appendChild(head);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Reads the image built with the given profile name into memory, uploads it with the text
        /// as one status, then closes the window; errors inside are swallowed.
        /// </summary>
        public override void Share(string ProfileName, string PostText)
        {
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                try
                {
                    Client c = new Client(o);

                    imagePath = GetShareImageClass.GetShareImagePath(ProfileName);

                    if (File.Exists(imagePath))
                    {
                        using (FileStream stream = new FileStream(imagePath, FileMode.Open))
                        {
                            byte[] bytes = new byte[stream.Length];
                            stream.Read(bytes, 0, bytes.Length);
                            c.API.Entity.Statuses.Upload(PostText, bytes, 140, 140);
                        }
                    }
                }
                catch (Exception)
                {
                }
            });

            // Runs after the Invoke returns, whether the upload succeeded or not.
            CloseWindow();
        }
    }
}
