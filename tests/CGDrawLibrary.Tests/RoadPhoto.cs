using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CGDrawLibrary.Tests
{
    /// <summary>
    /// Draws a road photo: grey asphalt with a straight painted stripe running across it.
    /// The stripe is the band |n·(p - centre)| &lt;= Width/2, with n the normal of the direction Angle
    /// (degrees, image coordinates: x right, y down).
    /// </summary>
    public sealed class RoadPhoto
    {
        public int W = 640, H = 480;
        public double Angle = 120, Width = 40;
        public PointF Centre = new PointF(320, 240);
        public Color Asphalt = Color.FromArgb(100, 100, 100);
        public Color Paint = Color.FromArgb(235, 235, 235);
        public bool HasStripe = true;

        public double NX => -Math.Sin(Angle * Math.PI / 180);
        public double NY => Math.Cos(Angle * Math.PI / 180);

        /// <summary>Signed distance of a point from the stripe's centre line along n.</summary>
        public double Offset(double x, double y) => (x - Centre.X) * NX + (y - Centre.Y) * NY;

        public bool InStripe(double x, double y) => HasStripe && Math.Abs(Offset(x, y)) <= Width / 2;

        public Bitmap Draw(Func<int, int, bool> worn = null)
        {
            var bmp = new Bitmap(W, H, PixelFormat.Format24bppRgb);
            var data = bmp.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            var row = new byte[data.Stride];
            for (int y = 0; y < H; y++)
            {
                for (int x = 0; x < W; x++)
                {
                    Color c = InStripe(x + 0.5, y + 0.5) && (worn == null || !worn(x, y)) ? Paint : Asphalt;
                    row[x * 3] = c.B;
                    row[x * 3 + 1] = c.G;
                    row[x * 3 + 2] = c.R;
                }
                System.Runtime.InteropServices.Marshal.Copy(row, 0, data.Scan0 + data.Stride * y, data.Stride);
            }
            bmp.UnlockBits(data);
            return bmp;
        }
    }
}
