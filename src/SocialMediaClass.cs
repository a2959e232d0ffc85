/*
 * Base for each network's login-and-share flow: subclasses drive the embedded browser, fill the
 * user name and image path fields, then call LoginSucceed or CloseWindow, which reach the window
 * hosting that browser.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace ValvoLio.Share
{
    public abstract class SocialMediaClass
    {
        protected WebBrowser webBrowser;
        protected string userName;
        protected string imagePath;

        public abstract void Initialize(WebBrowser wb);

        public abstract void WebLogin_Navigated(object sender, NavigationEventArgs e);

        public abstract void WebLogin_LoadCompleted(object sender, NavigationEventArgs e);

        public abstract void Share(string ProfileName, string PostText);

        protected void LoginSucceed(string userName)
        {
            // The cast throws if the browser sits in any window other than ShareProfileWindow;
            // webBrowser must already be set by Initialize.
            ShareProfileWindow window = (ShareProfileWindow)Window.GetWindow(this.webBrowser);
            window.LoginSucceed(userName, this.imagePath);

            // TwitterClass hides the window while the PIN is exchanged.
            window.Visibility = Visibility.Visible;
        }

        protected void CloseWindow()
        {
            Window.GetWindow(this.webBrowser).Close();
        }
    }
}
