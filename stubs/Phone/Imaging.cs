// Stand-in for the phone's Silverlight runtime (not the product): bitmaps as arrays of premultiplied
// ARGB pixels. JPEG is read and written for real with BitMiracle.LibJpeg.NET; the renderer is not
// rebuilt, so a bitmap made from an element is blank (transparent) at the element's size.
using System;
using System.IO;
using BitMiracle.LibJpeg.Classic;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        private int[] _pixels = new int[0];

        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }

        internal int[] PixelData
        {
            get { return _pixels; }
        }

        /// <summary>Reads a JPEG image from the stream (the only format the stand-in decodes).</summary>
        public void SetSource(Stream streamSource)
        {
            if (streamSource == null)
                throw new ArgumentNullException("streamSource");
            int width, height;
            var pixels = Jpeg.Decode(streamSource, out width, out height);
            SetPixels(pixels, width, height);
        }

        internal void SetPixels(int[] pixels, int width, int height)
        {
            _pixels = pixels;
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
            if (pixelWidth < 0 || pixelHeight < 0)
                throw new ArgumentOutOfRangeException(pixelWidth < 0 ? "pixelWidth" : "pixelHeight");
            SetPixels(new int[pixelWidth * pixelHeight], pixelWidth, pixelHeight);
        }

        public WriteableBitmap(BitmapSource source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            SetPixels((int[])source.PixelData.Clone(), source.PixelWidth, source.PixelHeight);
        }

        /// <summary>The element's arranged size, blank: nothing is drawn, and the transform changes nothing of it.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            var framework = element as FrameworkElement;
            var width = framework != null ? framework.ActualWidth : element.RenderSize.Width;
            var height = framework != null ? framework.ActualHeight : element.RenderSize.Height;
            var w = Size(width);
            var h = Size(height);
            SetPixels(new int[w * h], w, h);
        }

        public int[] Pixels
        {
            get { return PixelData; }
        }

        /// <summary>Asks for a redraw of the bitmap; there is no screen to redraw.</summary>
        public void Invalidate()
        {
        }

        private static int Size(double length)
        {
            if (double.IsNaN(length) || double.IsInfinity(length))
                return 1;
            return Math.Max(1, (int)Math.Round(length));
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Writes the bitmap as a JPEG, scaled to targetWidth x targetHeight (nearest neighbour). The
        /// orientation is not used, as on the phone; transparent pixels come out dark, as premultiplied.
        /// </summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            if (targetStream == null)
                throw new ArgumentNullException("targetStream");
            if (targetWidth <= 0 || targetHeight <= 0)
                throw new ArgumentOutOfRangeException(targetWidth <= 0 ? "targetWidth" : "targetHeight");
            Jpeg.Encode(bitmap.PixelData, bitmap.PixelWidth, bitmap.PixelHeight, targetStream, targetWidth, targetHeight, quality);
        }

        /// <summary>Replaces the bitmap's pixels and size with the JPEG image read from the stream.</summary>
        public static void LoadJpeg(this WriteableBitmap bitmap, Stream sourceStream)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            bitmap.SetSource(sourceStream);
        }
    }

    internal static class Jpeg
    {
        public static int[] Decode(Stream stream, out int width, out int height)
        {
            var jpeg = new jpeg_decompress_struct();
            jpeg.jpeg_stdio_src(stream);
            jpeg.jpeg_read_header(true);
            if (jpeg.Jpeg_color_space == J_COLOR_SPACE.JCS_CMYK || jpeg.Jpeg_color_space == J_COLOR_SPACE.JCS_YCCK)
                throw new NotSupportedException("The stand-in does not read CMYK JPEG images.");
            jpeg.Out_color_space = jpeg.Num_components == 1 ? J_COLOR_SPACE.JCS_GRAYSCALE : J_COLOR_SPACE.JCS_RGB;
            jpeg.jpeg_start_decompress();
            width = jpeg.Output_width;
            height = jpeg.Output_height;
            var components = jpeg.Output_components;
            var pixels = new int[width * height];
            var rows = new[] { new byte[width * components] };
            while (jpeg.Output_scanline < height)
            {
                var y = jpeg.Output_scanline;
                jpeg.jpeg_read_scanlines(rows, 1);
                var row = rows[0];
                for (var x = 0; x < width; x++)
                {
                    int r, g, b;
                    if (components == 1)
                        r = g = b = row[x];
                    else
                    {
                        r = row[x * components];
                        g = row[x * components + 1];
                        b = row[x * components + 2];
                    }
                    pixels[y * width + x] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
                }
            }
            jpeg.jpeg_finish_decompress();
            return pixels;
        }

        public static void Encode(int[] pixels, int width, int height, Stream target, int targetWidth, int targetHeight, int quality)
        {
            var jpeg = new jpeg_compress_struct();
            jpeg.jpeg_stdio_dest(target);
            jpeg.Image_width = targetWidth;
            jpeg.Image_height = targetHeight;
            jpeg.Input_components = 3;
            jpeg.In_color_space = J_COLOR_SPACE.JCS_RGB;
            jpeg.jpeg_set_defaults();
            jpeg.jpeg_set_quality(Math.Max(1, Math.Min(100, quality)), true);
            jpeg.jpeg_start_compress(true);
            var rows = new[] { new byte[targetWidth * 3] };
            for (var y = 0; y < targetHeight; y++)
            {
                var row = rows[0];
                var sourceY = (int)((long)y * height / targetHeight);
                for (var x = 0; x < targetWidth; x++)
                {
                    var sourceX = (int)((long)x * width / targetWidth);
                    // Premultiplied ARGB: the colour channels are as if drawn over black.
                    var pixel = width > 0 && height > 0 ? pixels[sourceY * width + sourceX] : 0;
                    row[x * 3] = (byte)(pixel >> 16);
                    row[x * 3 + 1] = (byte)(pixel >> 8);
                    row[x * 3 + 2] = (byte)pixel;
                }
                jpeg.jpeg_write_scanlines(rows, 1);
            }
            jpeg.jpeg_finish_compress();
        }
    }
}
