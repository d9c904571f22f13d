/*
 * Checks marking detection and wear measurement against synthetic road photos from RoadPhoto,
 * whose known stripe geometry supplies the expected answers. Each photo goes to
 * TrafficIdentifying.GetLineBitmapInfo. Its edge lines are compared with the stripe's known edge
 * offsets, and its polygon with sample points inside and outside the band. The two result bitmaps
 * and the polygon then feed RateCulc.CulcRateOfExfoliation. The wear test redraws the same stripe
 * with growing worn areas and expects the rate to follow the worn pixel share counted directly
 * through RoadPhoto.InStripe.
 */
using System;
using System.Drawing;
using System.Linq;
using BitmapRateCulcLibrary;
using CGDrawLibrary;
using Teldalia.TrafficLane.RateOfExfoliation;
using Xunit;

namespace CGDrawLibrary.Tests
{
    /// <summary>
    /// The two jobs the client (001) and the Checker (005) call: finding a marking's edges and
    /// measuring the worn share inside it.
    /// </summary>
    public class LaneMarkingTests
    {
        static readonly Color Yellow = Color.FromArgb(220, 160, 40);

        /// <summary>
        /// Only the paint colour depends on the mode: yellow mode paints with Yellow and every
        /// other mode with a near-white grey, so the stripe's geometry is the same across modes.
        /// </summary>
        static RoadPhoto Photo(IdentifyingColorModes mode) =>
            new RoadPhoto { Paint = mode == IdentifyingColorModes.Yellow ? Yellow : Color.FromArgb(235, 235, 235) };

        /// <summary>Ray-casting test of a point against the returned polygon.</summary>
        static bool Inside(Point[] poly, double x, double y)
        {
            bool inside = false;
            // Each edge from vertex j to vertex i that straddles the horizontal line through y,
            // and crosses it to the right of x, flips the result, so an odd count of crossings
            // means inside.
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                // The straddle test only passes when the two Y values differ, so the division that
                // follows never divides by zero.
                if ((poly[i].Y > y) != (poly[j].Y > y) &&
                    x < (double)(poly[j].X - poly[i].X) * (y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            }
            return inside;
        }

        [Theory]
        [InlineData(IdentifyingColorModes.White)]
        [InlineData(IdentifyingColorModes.Yellow)]
        public void GetLineBitmapInfo_FindsBothEdgesOfTheStripe(IdentifyingColorModes mode)
        {
            var ph = Photo(mode);
            using var bmp = ph.Draw();

            // Every call in this file passes the same 120, 40 and 20.
            bool ok = TrafficIdentifying.GetLineBitmapInfo(bmp, mode, 120, 40, 20,
                out var resBmp, out var resBmp2, out var points, out var lines);

            Assert.True(ok);
            Assert.Equal(bmp.Size, resBmp.Size);
            Assert.Equal(bmp.Size, resBmp2.Size);
            // Each line lies along one edge (offset ±20 from the centre line), one per edge.
            var offsets = lines.Select(l => new[] { ph.Offset(l.P1.X, l.P1.Y), ph.Offset(l.P2.X, l.P2.Y) }).ToArray();
            foreach (var o in offsets)
            {
                // An end passes when its distance from the centre line is within 3 px of Width/2,
                // which is 20 for the default 40 px stripe.
                Assert.True(Math.Abs(Math.Abs(o[0]) - ph.Width / 2) < 3, $"end offset {o[0]}");
                // Both ends of one line must have nearly the same offset, so a line that crosses
                // the stripe diagonally fails.
                Assert.True(Math.Abs(o[1] - o[0]) < 3, $"line not along the edge: {o[0]} {o[1]}");
            }
            // Opposite signs of the first two lines' offsets put them on opposite edges; only
            // lines[0] and lines[1] are read.
            Assert.NotEqual(Math.Sign(offsets[0][0]), Math.Sign(offsets[1][0]));

            // The polygon holds the stripe and little else.
            for (double t = -250; t <= 250; t += 25)
            {
                // Samples step along the centre line every 25 px from -250 to 250, in the stripe's
                // direction.
                double cx = ph.Centre.X + t * Math.Cos(ph.Angle * Math.PI / 180);
                double cy = ph.Centre.Y + t * Math.Sin(ph.Angle * Math.PI / 180);
                // At each step, points 1 px inside each edge, on the centre and 6 px outside each
                // edge are tried.
                foreach (double s in new[] { -ph.Width / 2 + 1, 0, ph.Width / 2 - 1, -ph.Width / 2 - 6, ph.Width / 2 + 6 })
                {
                    double x = cx + s * ph.NX, y = cy + s * ph.NY;
                    // Points within 3 px of the image border are skipped, since the longer steps
                    // leave the 640x480 frame.
                    if (x < 3 || y < 3 || x > ph.W - 3 || y > ph.H - 3) continue;
                    // A point must be inside the polygon exactly when it is inside the band, so
                    // the polygon may neither miss stripe nor take in asphalt 6 px beyond an edge.
                    Assert.True(Inside(points, x, y) == Math.Abs(s) < ph.Width / 2, $"({x:F0},{y:F0}) at offset {s}");
                }
            }
        }

        [Fact]
        public void GetLineBitmapInfo_PlainAsphalt_FindsNothing()
        {
            using var bmp = new RoadPhoto { HasStripe = false }.Draw();

            Assert.False(TrafficIdentifying.GetLineBitmapInfo(bmp, IdentifyingColorModes.White, 120, 40, 20,
                out _, out _, out var points, out var lines));
            Assert.Null(points);
            Assert.Null(lines);
        }

        [Theory]
        [InlineData(IdentifyingColorModes.White)]
        [InlineData(IdentifyingColorModes.Yellow)]
        public void CulcRateOfExfoliation_GrowsWithTheWornShare(IdentifyingColorModes mode)
        {
            var ph = Photo(mode);
            double last = -1;
            // Dark asphalt-coloured squares over none, a quarter and a half of the stripe.
            foreach (int every in new[] { 0, 4, 2 })
            {
                // Worn areas are 20x20 tiles picked by (x/20 + y/20) % every: 0 means no wear, 4
                // about a quarter of the tiles and 2 a checkerboard half.
                Func<int, int, bool> worn = (x, y) => every > 0 && (x / 20 + y / 20) % every == 0;
                using var bmp = ph.Draw(worn);
                Assert.True(TrafficIdentifying.GetLineBitmapInfo(bmp, mode, 120, 40, 20,
                    out var resBmp, out var resBmp2, out var points, out _));
                int inStripe = 0, wornPx = 0;
                // The expected share counts pixel centres with the same test that Draw uses for
                // painting.
                for (int y = 0; y < ph.H; y++)
                    for (int x = 0; x < ph.W; x++)
                        if (ph.InStripe(x + 0.5, y + 0.5)) { inStripe++; if (worn(x, y)) wornPx++; }
                double share = (double)wornPx / inStripe;

                double rate = new RateCulc { IsYellow = mode == IdentifyingColorModes.Yellow }
                    .CulcRateOfExfoliation(resBmp, resBmp2, points);

                // The measured rate must lie within 0.1 of the counted share, as a fraction and
                // not a percentage.
                Assert.True(Math.Abs(rate - share) < 0.1, $"share {share:F3} rate {rate:F3}");
                // Each step must rise by more than 0.1; since last starts at -1, the unworn case
                // only needs a rate above -0.9.
                Assert.True(rate > last + 0.1, $"rate {rate:F3} after {last:F3}");
                last = rate;
                // A failure partway is passed on, not shown as a rate.
                Assert.ThrowsAny<Exception>(() => new RateCulc().CulcRateOfExfoliation(resBmp, null, points));
            }
        }
    }
}
