/*
 * Renders an element to a bitmap, encodes it as a full-quality JPEG in memory and saves that to
 * the picture library under the given name.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;

namespace ChinaWeather
{
    /// <summary>
    /// 截图并保存到图片库
    /// </summary>
    public class ScreenShot
    {
        public static void SaveToMediaLibrary(FrameworkElement element, string name)
        {
            WriteableBitmap bitmap = new WriteableBitmap(element, null);
            using (MemoryStream stream = new MemoryStream())
            {
                // 480x800是手机屏幕的大小
                bitmap.SaveJpeg(stream, 480, 800, 0, 100);
                // Rewind first: after SaveJpeg the position is at the end, where SavePicture would
                // read nothing.
                stream.Seek(0, SeekOrigin.Begin);
                new MediaLibrary().SavePicture(name, stream);
            }
        }
    }

}// end for namespace ChinaWeather//
