// Stand-in for the phone's Silverlight runtime (not the product): bitmaps as premultiplied ARGB pixels,
// JPEG through BitMiracle.LibJpeg.NET. Nothing is rendered.
using System.IO;
using BitMiracle.LibJpeg.Classic;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }
        internal int[] PixelData { get; private set; } = new int[0];

        /// <summary>Reads a JPEG image, the only format the stand-in decodes.</summary>
        public void SetSource(Stream streamSource)
        {
            var jpeg = new jpeg_decompress_struct();
            jpeg.jpeg_stdio_src(streamSource);
            jpeg.jpeg_read_header(true);
            jpeg.jpeg_start_decompress();
            int w = jpeg.Output_width, n = jpeg.Output_components;
            SetPixels(new int[w * jpeg.Output_height], w, jpeg.Output_height);
            var rows = new[] { new byte[w * n] };
            while (jpeg.Output_scanline < PixelHeight)
            {
                var y = jpeg.Output_scanline;
                jpeg.jpeg_read_scanlines(rows, 1);
                // Grey (n = 1) or RGB (n = 3).
                for (var x = 0; x < w; x++)
                    PixelData[y * w + x] = unchecked((int)0xFF000000) | rows[0][n * x] << 16 | rows[0][n * x + n / 3] << 8 | rows[0][n * x + 2 * n / 3];
            }
            jpeg.jpeg_finish_decompress();
        }

        internal void SetPixels(int[] pixels, int width, int height)
        {
            PixelData = pixels;
            PixelWidth = width;
            PixelHeight = height;
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            SetPixels(new int[pixelWidth * pixelHeight], pixelWidth, pixelHeight);
        }

        public WriteableBitmap(BitmapSource source)
        {
            SetPixels((int[])source.PixelData.Clone(), source.PixelWidth, source.PixelHeight);
        }

        /// <summary>Blank at the element's size: nothing is drawn, and the transform is not used.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
            : this((int)((FrameworkElement)element).ActualWidth, (int)((FrameworkElement)element).ActualHeight)
        {
        }

        public int[] Pixels => PixelData;

        /// <summary>Asks for a redraw; there is no screen to redraw.</summary>
        public void Invalidate()
        {
        }
    }

    public static class Extensions
    {
        /// <summary>Writes a JPEG scaled to the target size (nearest pixel); the orientation is not used, as on the phone.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            var jpeg = new jpeg_compress_struct();
            jpeg.jpeg_stdio_dest(targetStream);
            jpeg.Image_width = targetWidth;
            jpeg.Image_height = targetHeight;
            jpeg.Input_components = 3;
            jpeg.In_color_space = J_COLOR_SPACE.JCS_RGB;
            jpeg.jpeg_set_defaults();
            jpeg.jpeg_set_quality(quality, true);
            jpeg.jpeg_start_compress(true);
            int w = bitmap.PixelWidth, h = bitmap.PixelHeight;
            var rows = new[] { new byte[targetWidth * 3] };
            for (var y = 0; y < targetHeight; y++)
            {
                for (var x = 0; x < targetWidth; x++)
                {
                    // Premultiplied: a transparent pixel comes out black.
                    var pixel = bitmap.PixelData[y * h / targetHeight * w + x * w / targetWidth];
                    rows[0][3 * x] = (byte)(pixel >> 16);
                    rows[0][3 * x + 1] = (byte)(pixel >> 8);
                    rows[0][3 * x + 2] = (byte)pixel;
                }
                jpeg.jpeg_write_scanlines(rows, 1);
            }
            jpeg.jpeg_finish_compress();
        }
    }
}
