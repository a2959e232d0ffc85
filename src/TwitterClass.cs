/*
 * Signs in to Twitter through TweetSharp's PIN-based OAuth flow inside the window's embedded
 * browser and then posts a tweet with an image. Initialize gets a request token and opens the
 * authorization page. When the browser reaches the page showing the PIN, WebLogin_Navigated hides
 * the window and WebLogin_LoadCompleted reads the PIN and exchanges it for an access token. The
 * exchange calls back into processAccessToken, which authenticates the service and signs in on the
 * UI thread. Share uses the same authenticated service to send the tweet.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.IO;

using TweetSharp;

using mshtml;

namespace ValvoLio.Share
{
    public class TwitterClass : SocialMediaClass
    {
        private const string consumerKey = "YOUR_TWITTER_CONSUMER_KEY";
        private const string consumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";

        /// <summary>
        /// Created in Initialize, later authenticated with the access token and used for posting.
        /// </summary>
        private TwitterService service;
        /// <summary>
        /// Kept from Initialize because the PIN exchange needs the same request token.
        /// </summary>
        private OAuthRequestToken requestToken;
        private OAuthAccessToken accessToken;

        /// <summary>
        /// Gets a request token and points the browser at the authorization page; if any step
        /// fails, a message is shown and the browser stays where it was.
        /// </summary>
        public override void Initialize(WebBrowser wb)
        {
            try
            {
                this.webBrowser = wb;

                // create the service instance
                service = new TwitterService(consumerKey, consumerSecret);

                // Step 1 - Retrieve an OAuth Request Token
                requestToken = service.GetRequestToken();

                // Step 2 - Redirect to the OAuth Authorization URL
                Uri uri = service.GetAuthorizationUri(requestToken);
                webBrowser.Navigate(uri);
            }
            catch (Exception)
            {
                MessageBox.Show(Window.GetWindow(wb), "Twitter sign-in failed.");
            }
            
        }

        /// <summary>
        /// On a non-null token it authenticates the service, reads the user's name, and on the UI
        /// thread signs in only if a snapshot image file exists. A null token or any exception
        /// falls through to the failure block.
        /// </summary>
        private void processAccessToken(OAuthAccessToken token, TwitterResponse response)
        {
            try
            {
                if (null != token)
                {
                    accessToken = token;
                    service.AuthenticateWith(token.Token, token.TokenSecret);
                    TwitterUser user = service.GetUserProfile(new GetUserProfileOptions { SkipStatus = false, IncludeEntities = false });
                    if (user != null)
                    {
                        this.userName = user.Name;
                    }
                    // Work that touches the UI is marshalled to the UI thread with
                    // Dispatcher.Invoke.
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        // A null profile name is passed here; Share asks again with the edited
                        // name.
                        imagePath = GetShareImageClass.GetShareImagePath(null);

                        if (File.Exists(imagePath))
                        {
                            LoginSucceed(this.userName);
                        }
                    });
                    // Skips the failure block; if the image file is missing, nothing further
                    // happens and the window stays hidden.
                    return;
                }
            }
            catch (Exception)
            {
            }

            // The exchange or the profile fetch failed: show the window hidden for the PIN step
            // again and say so.
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                Window window = Window.GetWindow(this.webBrowser);
                window.Visibility = Visibility.Visible;
                MessageBox.Show(window, "Twitter sign-in failed.");
            });
        }

        public override void WebLogin_Navigated(object sender, NavigationEventArgs e)
        {
            // A URL containing authorize but not authorize? is taken as the page shown after
            // approval, which carries the PIN. The window is hidden while the PIN is exchanged.
            if (e.Uri.AbsoluteUri.Contains("authorize") && !e.Uri.AbsoluteUri.Contains("authorize?"))
            {
                // Walks up the visual tree from the browser until it reaches the hosting Window.
                DependencyObject parent = VisualTreeHelper.GetParent(webBrowser);

                while (!(parent is Window))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }

                (parent as Window).Visibility = Visibility.Hidden;
            }

        }

        public override void WebLogin_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                if (e.Uri.AbsoluteUri.Contains("authorize") && !e.Uri.AbsoluteUri.Contains("authorize?"))
                {
                    HTMLDocument doc = ((System.Windows.Controls.WebBrowser)sender).Document as HTMLDocument;
                    var elmColl = doc.getElementsByTagName("code");

                    // Goes on only when the page has exactly one code element, whose text is used
                    // as the PIN.
                    if (elmColl.length == 1)
                    {
                        foreach (IHTMLElement el in elmColl)
                        {
                            string pin = el.innerText;

                            service.GetAccessToken(requestToken, pin, this.processAccessToken);

                        }
                    }
                }
            }
            catch(Exception)
            {
            }
        }
        /// <summary>
        /// Builds the image with the given profile name, tweets it with the text and closes the
        /// window; errors inside are swallowed.
        /// </summary>
        public override void Share(string ProfileName, string PostText)
        {
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                try
                {
                    imagePath = GetShareImageClass.GetShareImagePath(ProfileName);

                    if (File.Exists(imagePath))
                    {
                        using (FileStream stream = new FileStream(imagePath, FileMode.Open))
                        {
                            service.SendTweetWithMedia(new SendTweetWithMediaOptions
                            {
                                Status = PostText,
                                Images = new Dictionary<string, Stream> { { "Share", stream } }
                            });
                        }
                    }
                }
                catch(Exception)
                {
                }
            });

            // Runs after the Invoke returns, whether the tweet was sent or not.
            CloseWindow();
        }
    }
}
