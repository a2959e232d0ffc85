/*
 * Shows one image file in a window centred on screen that sizes itself around the picture at its
 * natural size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ValvoLio.Share
{
    public class ImagePreviewWindow : Window
    {
        /// <summary>
        /// imagePath must be absolute, or building the Uri throws.
        /// </summary>
        public ImagePreviewWindow(string imagePath)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.Content = new Image
            {
                Source = new BitmapImage(new Uri(imagePath, UriKind.Absolute)),
                Stretch = Stretch.None
            };
        }
    }
}
