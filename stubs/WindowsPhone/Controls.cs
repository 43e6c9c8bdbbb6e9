// Stand-in for the Windows Phone platform (Silverlight's controls, shapes and bitmaps): the controls
// hold their values, nothing is laid out or drawn.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement { }

    public class Grid : FrameworkElement { }

    public class StackPanel : FrameworkElement { }

    public class TextBlock : FrameworkElement
    {
        string text = "";

        public string Text { get => text; set => text = value ?? ""; }
    }

    public class Image : FrameworkElement
    {
        public Media.ImageSource Source { get; set; }
    }

    public class Button : FrameworkElement
    {
        public object Content { get; set; }

        public event RoutedEventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace System.Windows.Shapes
{
    public class Line : FrameworkElement
    {
        public double Y1 { get; set; }

        public double Y2 { get; set; }
    }
}

namespace System.Windows.Media
{
    public class ImageSource { }

    public class Transform { }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        /// <summary>The packaged file the picture was read from.</summary>
        internal string File { get; private set; }

        public void SetSource(Stream streamSource)
        {
            // The stream is closed and only its file name is kept, with no image decoded, unlike
            // Silverlight, which decodes the picture from the stream.
            using (streamSource)
                File = Path.GetRelativePath(AppContext.BaseDirectory, (streamSource as FileStream)?.Name ?? "");
        }
    }

    /// <summary>No renderer here: SaveJpeg writes a blank JPEG of the asked size.</summary>
    public class WriteableBitmap : ImageSource
    {
        /// <summary>
        /// The element and transform are ignored, whereas Silverlight renders the element into the
        /// bitmap.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform) { }

        public void SaveJpeg(Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (SKBitmap bitmap = new SKBitmap(targetWidth, targetHeight))
            {
                bitmap.Erase(SKColors.White);
                using (SKData jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, quality))
                    jpeg.SaveTo(targetStream);
            }
        }
    }
}
