using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ValvoLio.Share
{
    public static class GetShareImageClass
    {
        // Renders the program's main window as the snapshot, with the profile name drawn on it when
        // one is given, and writes it as a new PNG under the temp folder: the dialog keeps the
        // previous one loaded.
        public static string GetShareImagePath(string profileName)
        {
            Window main = Application.Current.MainWindow;
            Rect bounds = new Rect(0, 0, main.ActualWidth, main.ActualHeight);

            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(new VisualBrush(main), null, bounds);

                if (profileName != null)
                {
                    FormattedText text = new FormattedText(profileName, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                        new Typeface("Segoe UI"), 24, Brushes.White, 1.0);
                    dc.DrawRectangle(Brushes.Black, null, new Rect(0, 0, bounds.Width, text.Height + 16));
                    dc.DrawText(text, new Point(8, 8));
                }
            }

            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));

            string path = Path.Combine(Path.GetTempPath(), "ValvoLioShare_" + Guid.NewGuid().ToString("N") + ".png");
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                encoder.Save(stream);
            }

            return path;
        }
    }
}
