// Stand-in for OpenCvSharp.Extensions (WriteableBitmapConverter.ToWriteableBitmap), the OpenCvSharp
// add-on package that is not served here. Only what the callers use: Mat.ToWriteableBitmap() for
// 8-bit Mats with one channel (Gray8) or three BGR channels (Bgr24), copying the pixels.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OpenCvSharp.Extensions
{
    public static class WriteableBitmapConverter
    {
        public static WriteableBitmap ToWriteableBitmap(this Mat src)
        {
            PixelFormat format;
            if (src.Type() == MatType.CV_8UC1)
                format = PixelFormats.Gray8;
            else if (src.Type() == MatType.CV_8UC3)
                format = PixelFormats.Bgr24;
            else
                throw new NotSupportedException($"Mat type {src.Type()} is not supported.");

            var bitmap = new WriteableBitmap(src.Width, src.Height, 96, 96, format, null);
            var step = (int)src.Step();
            bitmap.WritePixels(new Int32Rect(0, 0, src.Width, src.Height), src.Data, step * (src.Height - 1) + src.Width * src.Channels(), step);
            return bitmap;
        }
    }
}
