// Stand-in for OpenCvSharp.Extensions (BitmapConverter.ToBitmap), the OpenCvSharp add-on package
// that is not served here. Only what the callers use: Mat.ToBitmap() for 8-bit Mats with one
// channel (8bpp indexed, grey palette) or three BGR channels (24bpp), copying the pixels row by row.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        public static Bitmap ToBitmap(this Mat src)
        {
            PixelFormat format;
            if (src.Type() == MatType.CV_8UC1)
                format = PixelFormat.Format8bppIndexed;
            else if (src.Type() == MatType.CV_8UC3)
                format = PixelFormat.Format24bppRgb;
            else
                throw new NotSupportedException($"Mat type {src.Type()} is not supported.");

            var bitmap = new Bitmap(src.Width, src.Height, format);
            if (format == PixelFormat.Format8bppIndexed)
            {
                var palette = bitmap.Palette;
                for (var i = 0; i < 256; i++)
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                bitmap.Palette = palette;
            }

            var data = bitmap.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.WriteOnly, format);
            try
            {
                var rowLength = src.Width * src.Channels();
                var row = new byte[rowLength];
                var step = src.Step();
                for (var y = 0; y < src.Height; y++)
                {
                    Marshal.Copy(new IntPtr(src.Data.ToInt64() + y * step), row, 0, rowLength);
                    Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), rowLength);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }
}
