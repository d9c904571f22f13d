/*
 * Measures how much of a lane marking has worn off inside a polygon, picks the first criterion
 * whose range matches that rate, and outlines the polygon on the matched image and, when present,
 * on the result image. Run disposes the request's bitmaps and clears them from the request, so
 * they cannot be used after it returns. The polygon it expects in Points is the kind
 * GetCompatiblePoints builds from two detected line segments, which has four to six corners.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Teldalia.TrafficLane.Checker.Model;
using OpenCvSharp;
using OpenCvSharp.Extensions;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public class CalculateExfoliationManager : ICalculateExfoliationManager
    {
        public CalculateExfoliationResponse Run(CalculateExfoliationRequest request)
        {
            var antiNoiseBmp = request.AntiNoiseBitmap;

            var lineCount = request.Lines?.Count();
            // Exactly two line segments are required. A null Lines gives a null count, which also
            // fails this check and throws.
            if (lineCount != 2) throw new ArgumentOutOfRangeException("Lines", $"Count: {lineCount}");

            var rate = this.CalculateExfoliationRate(request.MatchedBitmap, antiNoiseBmp, request.Points, request.TargetColor);
            var points = request.Points.Select(x => x.CvPoint).ToArray();
            var criterion = request.Criteria?.FirstOrDefault(x => x.Matches(rate));

            // A set DefaultContourColor wins over the matched criterion's color. With neither,
            // DrawPolylines falls back to red.
            var color = request.DefaultContourColor ?? criterion?.Scalar;

            // The bitmaps are released only after the rate is computed, and they are cleared from
            // the request so it no longer holds disposed objects.
            request.MatchedBitmap.Dispose();
            request.MatchedBitmap = null;

            antiNoiseBmp.Dispose();
            request.AntiNoiseBitmap = null;
            
            var matchedImage = request.MatchedImage;
            this.DrawPolylines(matchedImage, points, color);

            if (request.ResultImage != null)
            {
                // A Mat built from a parent and a rectangle shares the parent's pixels, so drawing
                // here marks that region inside ResultImage. Disposing it only drops this view.
                var resultImage = new Mat(request.ResultImage.Source, request.MatchedRectangle);
                this.DrawPolylines(resultImage, points, color);
                resultImage.Dispose();
            }

            // Update receives the rate only after drawing, and only when a criterion matched.
            criterion?.Update(rate);

            request.SearchImage?.Unload();

            return new CalculateExfoliationResponse
            {
                Rate = rate,
                PointedImage = new TrafficLaneImage(() => matchedImage),
                Points = request.Points,
                MatchedCriterion = criterion,
            };
        }

        public IEnumerable<CompatiblePoint> GetCompatiblePoints(IEnumerable<LineSegmentPoint> lines, int width, int height)
        {
            // Orders each segment's ends by Y so the North end has the smaller Y. On equal Y, P2
            // becomes the North end.
            var segmentEnds = lines.Select(x => x.P1.Y < x.P2.Y ? new
            {
                NorthPoint = new CompatiblePoint(x.P1.X, x.P1.Y),
                SouthPoint = new CompatiblePoint(x.P2.X, x.P2.Y),
            }
            : new
            {
                NorthPoint = new CompatiblePoint(x.P2.X, x.P2.Y),
                SouthPoint = new CompatiblePoint(x.P1.X, x.P1.Y),
            }).ToList();

            // For two segments, each side gives two or three points, so the result has four to six
            // corners: the north ends first, then the south ends.
            return this.GetPoints(segmentEnds.Select(x => x.NorthPoint), width, height)
                .Concat(this.GetPoints(segmentEnds.Select(x => x.SouthPoint), width, height))
                .ToList();
        }

        private IEnumerable<CompatiblePoint> GetPoints(IEnumerable<CompatiblePoint> points, int width, int height)
        {
            var first = points.First();
            var last = points.Last();
            // isLeft compares the two points' mean X with the horizontal centre. For example,
            // width 100 and X values 10 and 30 give 40 < 100, so the points count as left.
            var isLeft = first.X + last.X < width;
            // When the ends share an X or a Y, no corner is added. On the right side the pair is
            // only reversed.
            if (first.X == last.X || first.Y == last.Y)
            {
                return isLeft
                    ? points
                    : points.Reverse();
            }

            // Otherwise a corner point is inserted between the ends. Its X is 0 on the left or the
            // larger X on the right, and its Y is 0 in the upper half or else the larger Y. For
            // example, height 80 and left points (10,5) and (30,20) give (10,5), (0,0), (30,20).
            var x = isLeft ? 0 : Math.Max(first.X, last.X);
            var y = (first.Y + last.Y < height) ? 0 : Math.Max(first.Y, last.Y);
            return isLeft
                ? new CompatiblePoint[] { first, new CompatiblePoint(x, y), last }
                : new CompatiblePoint[] { last, new CompatiblePoint(x, y), first };
        }

        private double CalculateExfoliationRate(
            Bitmap matchedBmp,
            Bitmap antinoiseBmp,
            IEnumerable<CompatiblePoint> points,
            LineColor? targetColor)
        {
            var calculator = new BitmapRateCulcLibrary.RateCulc();

            var color = targetColor.HasValue ? targetColor.Value : LineColor.None;
            // Only an Orange target turns on the calculator's yellow mode. A null or any other
            // color leaves it off.
            calculator.IsYellow = color == LineColor.Orange;

            return calculator.CulcRateOfExfoliation(
                matchedBmp,
                antinoiseBmp,
                points.Select(x => x.SystemPoint).ToArray()
            );
        }

        private void DrawPolylines(Mat image, IEnumerable<OpenCvSharp.Point> points, Scalar? color)
        {
            // Draws one closed polygon, 2 px thick and 8-connected, in red when no color is given.
            image.Polylines(new[] { points }, true, color ?? Scalar.Red, 2, LineTypes.Link8, 0);
        }
    }
}
