/*
 * Runs the share flow for one social network. The constructor sizes the window for the chosen
 * network. On Loaded, a provider object (FacebookClass, TwitterClass or WeiboClass) is created and
 * given the embedded browser to run its sign-in, and the browser's navigation events are then
 * forwarded to it. LoginSucceed swaps the browser for a share panel showing the user's name, the
 * snapshot image and the post text. The Share button passes the name and text to the provider and
 * records a feature-usage event for the network.
 */
namespace ValvoLio.Share {
    public partial class ShareProfileWindow : System.Windows.Window {
        /// <summary>
        /// Fixed in the constructor; every switch and provider check in this class reads it.
        /// </summary>
        private ShareProfileWindow.SocialMedia _socialMedia;
        /// <summary>
        /// Created in Loaded and null before that, so the forwarding handlers and the Share button
        /// depend on Loaded having run.
        /// </summary>
        private SocialMediaClass _socialMediaClass;
        /// <summary>
        /// Absolute path of the snapshot image, set by LoginSucceed and reused by the preview
        /// button.
        /// </summary>
        private string _snapImagePath;
        
        public ShareProfileWindow(ShareProfileWindow.SocialMedia socialMedia) {
            this._socialMedia = socialMedia;
            this.InitializeComponent();
            switch(this._socialMedia)
            {
                case SocialMedia.Facebook:
                    // Adds the gap between the window's and root's actual sizes to the target, so
                    // the root content rather than the whole window gets the provider's size, here
                    // 520 by 520.
                    this.Height = 520 + (this.ActualHeight - this.root.ActualHeight);
                    this.Width = 520 + (this.ActualWidth - this.root.ActualWidth);
                    
                    break;

                case SocialMedia.Twitter:
                    this.Height = 760 + (this.ActualHeight - this.root.ActualHeight);
                    this.Width = 710 + (this.ActualWidth - this.root.ActualWidth);
                    break;

                case SocialMedia.Weibo:
                    this.Height = 380 + (this.ActualHeight - this.root.ActualHeight);
                    this.Width = 620 + (this.ActualWidth - this.root.ActualWidth);
                    break;
            }
        
            // Creating the provider and starting navigation are left to Loaded.
            this.Loaded += new  System.Windows.RoutedEventHandler(this.ShareProfileWindow_Loaded);
        }
        
        private void ShareProfileWindow_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // For Empty no case matches, _socialMediaClass stays null and the Initialize call
            // below throws.
            switch(this._socialMedia)
            {
                case SocialMedia.Facebook:
                    this._socialMediaClass = new FacebookClass();
                    this.PostText.Text = "";
                    break;
                case SocialMedia.Twitter:
                    this._socialMediaClass = new TwitterClass();
                    break;
                case SocialMedia.Weibo:
                    this._socialMediaClass = new WeiboClass();
                    break;
            }

            // Hands the embedded browser to the provider, which starts its sign-in navigation
            // there.
            this._socialMediaClass.Initialize(this.WebLogin);

            // The login browser is shown first; LoginSucceed later swaps it for the share panel.
            this.ShareProfile.Visibility = System.Windows.Visibility.Collapsed;
            this.WebLogin.Visibility = System.Windows.Visibility.Visible;
        }
        
        /// <summary>
        /// The provider decides from the navigated URL whether sign-in has reached its result.
        /// </summary>
        private void WebLogin_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e) {
            this._socialMediaClass.WebLogin_Navigated(sender, e);
        }

        private void WebLogin_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e) {
            this._socialMediaClass.WebLogin_LoadCompleted(sender, e);
        }
        /// <summary>
        /// Resizes the content to 410 by 370, fills the header with the user's name, swaps the
        /// browser for the share panel and loads the snapshot.
        /// </summary>
        public void LoginSucceed(string userName, string snapImagePath) {
            this.Height = 370 + (this.ActualHeight - this.root.ActualHeight);
            this.Width = 410 + (this.ActualWidth - this.root.ActualWidth);
            Title = FentetiaDAX2Strings.MultiLangs.IDS_NEW_POST;
            this.ProfileName.Text = string.Format(FentetiaDAX2Strings.MultiLangs.IDS_SB_TUNING, userName);
            this.ShareProfile.Visibility = System.Windows.Visibility.Visible;
            this.WebLogin.Visibility = System.Windows.Visibility.Collapsed;

            // All three title images are hidden first, so only the one matching the provider ends
            // up visible.
            this.FacebookTitleImage.Visibility = System.Windows.Visibility.Collapsed;
            this.TwitterTitleImage.Visibility = System.Windows.Visibility.Collapsed;
            this.WeiboTitleImage.Visibility = System.Windows.Visibility.Collapsed;


            if(this._socialMedia == SocialMedia.Facebook)
            {
                this.FacebookTitleImage.Visibility = System.Windows.Visibility.Visible;
            }

            if (this._socialMedia == SocialMedia.Twitter)
            {
                this.TwitterTitleImage.Visibility = System.Windows.Visibility.Visible;
            }

            if(this._socialMedia == SocialMedia.Weibo)
            {
                this.WeiboTitleImage.Visibility = System.Windows.Visibility.Visible;
            }
            _snapImagePath = snapImagePath;

            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            // UriKind.Absolute makes the Uri constructor throw on a relative path, so
            // snapImagePath must be a full path.
            image.UriSource = new System.Uri(_snapImagePath, System.UriKind.Absolute);
            image.EndInit();

            this.SnapImage.Source = image;
        }

        private void ShareButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Both Twitter and Weibo Share close the window and swallow their own errors, so the
            // tracking below runs whether or not the post went through.
            this._socialMediaClass.Share(this.ProfileName.Text, this.PostText.Text);
            if (this._socialMedia == SocialMedia.Facebook)
            {
                ValvoLio.APIManager.FentetiaGateway.TrackFeatureChange("UI.SocialMedia.Share.FaceBook");
            }
            if (this._socialMedia == SocialMedia.Twitter)
            {
                ValvoLio.APIManager.FentetiaGateway.TrackFeatureChange("UI.SocialMedia.Share.Twitter");
            }
            if (this._socialMedia == SocialMedia.Weibo)
            {
                ValvoLio.APIManager.FentetiaGateway.TrackFeatureChange("UI.SocialMedia.Share.Weibo");
            }
        }
        
        private void PreviewButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Opens a separate modeless window, so the share window stays usable.
            ImagePreviewWindow preview = new ImagePreviewWindow(_snapImagePath);
            preview.Show();
        }
        
        /// <summary>
        /// Empty has no case in the constructor or Loaded switches.
        /// </summary>
        public enum SocialMedia
        {
            Empty,
            Facebook,
            Twitter,
            Weibo
        }
    }
}
