/*
 * Runs the wear-rate window frmMain on generated PNG photos. A photo with a slanted, partly worn
 * stripe must give a rate within 10 points of the worn share counted while it was drawn. A plain
 * asphalt photo must give the no-marking message and no result image. Each test instance writes
 * its photos into its own temp folder, which Dispose deletes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using RateOfExfoliation;
using Xunit;

namespace RateOfExfoliation.Tests
{
    public class FrmMainTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "roe-" + Guid.NewGuid().ToString("N"));

        public FrmMainTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// A 640x480 grey asphalt photo with slight noise; with a stripe, a 40 px bright band runs
        /// across it slanted 15 degrees, every fourth 40 px column of it worn to asphalt grey.
        /// share is the worn part of the band in percent.
        /// </summary>
        private string MakePhoto(string name, bool stripe, out double share)
        {
            var path = Path.Combine(_dir, name);
            var rnd = new Random(1);
            // The normal of a direction 15 degrees (pi/12) from the x axis; a pixel is in the
            // stripe when its distance along this normal from (320,240) is at most 20.
            double nx = -Math.Sin(Math.PI / 12), ny = Math.Cos(Math.PI / 12);
            int inStripe = 0, worn = 0;
            using (var bmp = new Bitmap(640, 480, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < 480; y++)
                {
                    for (int x = 0; x < 640; x++)
                    {
                        bool s = stripe && Math.Abs((x - 320) * nx + (y - 240) * ny) <= 20;
                        // Wear depends on the column alone: columns 0-39, 160-199, 320-359 and so
                        // on, a quarter of every 160 px, so the worn share follows how the slanted
                        // band crosses them.
                        bool w = (x / 40) % 4 == 0;
                        if (s) { inStripe++; if (w) worn++; }
                        // The noise is seeded and drawn for every pixel, stripe pixels included,
                        // so each run produces the same image.
                        int v = 90 + rnd.Next(12);
                        bmp.SetPixel(x, y, s && !w ? Color.FromArgb(235, 235, 232) : Color.FromArgb(v, v, v + 2));
                    }
                }
                bmp.Save(path, ImageFormat.Png);
            }
            // The share is a percentage, and 0 when there is no stripe instead of a division by
            // zero.
            share = inStripe > 0 ? 100.0 * worn / inStripe : 0;
            return path;
        }

        [Fact]
        public void StripePhotoShowsWearRate()
        {
            using (var form = new frmMain())
            {
                form.LoadImage(MakePhoto("stripe.png", true, out var share));
                form.RunCulc();

                var text = form.Controls["lblResult"].Text;
                Assert.StartsWith("剥離率：", text);
                // The label starts with the 4-character prefix 剥離率：, which is cut off together
                // with a trailing % and spaces before the number is parsed in the current culture.
                var rate = double.Parse(text.Substring(4).TrimEnd('%', ' '), CultureInfo.CurrentCulture);
                Assert.InRange(rate, share - 10, share + 10);
                Assert.NotNull(((PictureBox)form.Controls["picResult"]).Image);
            }
        }

        [Fact]
        public void PlainPhotoSaysNoMarking()
        {
            using (var form = new frmMain())
            {
                // Running before any photo is loaded leaves the window as it is.
                form.RunCulc();
                Assert.Equal("", form.Controls["lblResult"].Text);

                form.LoadImage(MakePhoto("plain.png", false, out _));
                form.RunCulc();

                Assert.Equal("区画線が見つかりませんでした。", form.Controls["lblResult"].Text);
                // A photo with no marking leaves the result picture empty.
                Assert.Null(((PictureBox)form.Controls["picResult"]).Image);
            }
        }
    }
}
