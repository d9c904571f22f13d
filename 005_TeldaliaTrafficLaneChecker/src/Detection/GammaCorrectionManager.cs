/*
 * Brightness-corrects the matched region of a road image so that the road surface matches a
 * template brightness. GetRoadGamma averages the HSV value channel over the part of the region
 * outside the contour polygon. Run compares that average with TemplateRoadGamma, rescales every V
 * value, converts the result back to BGR and unloads the original image.
 */
using Teldalia.TrafficLane.Checker.Model;
using OpenCvSharp;
using System;
using System.Linq;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public class GammaCorrectionManager : IGammaCorrectionManager
    {
        public unsafe GammaCorrectionResponse Run(GammaCorrectionRequest request)
        {
            var gamma = this.GetRoadGamma(new RoadGammaRequest
            {
                OriginalImage = request.OriginalImage,
                MatchedRectangle = request.MatchedRectangle,
                ContourPoints = request.ContourPoints,
            });

            Mat correctedImage = null;

            // ratio scales values up when the road is darker than the template. remainderRatio
            // instead stretches each value's distance to 255 when the road is brighter.
            var ratio = request.TemplateRoadGamma / gamma.Average;
            var remainderRatio = (255 - request.TemplateRoadGamma) / (255 - gamma.Average);
            using (var sourceimage = new Mat(request.OriginalImage.Source, request.MatchedRectangle).Clone())
            using (var hsvImg = sourceimage.CvtColor(ColorConversionCodes.BGR2HSV))
            {
                var hsvCh = hsvImg.Split();
                // V is converted to 64-bit float so the scaling keeps fractions until it is
                // written back in the channel's own type.
                var V = new Mat(hsvCh[2].Size(), MatType.CV_64FC1);
                hsvCh[2].ConvertTo(V, V.Type());

                if (ratio < 1)
                {
                    // Darkening works on the inverted value. With template 100 and road average
                    // 150, remainderRatio is 155/105 ≈ 1.48, so V = 200 becomes 255 - 55 × 1.48 ≈
                    // 173.8.
                    V.ForEachAsDouble((value, position) =>
                    {
                        var revVal = 255 - *value;
                        *value = 255 - Math.Min(revVal * remainderRatio, 255);
                    });
                }
                else
                {
                    // Brightening multiplies and caps the result at 255. Template 150 and average
                    // 100 give ratio 1.5, so 120 becomes 180 and 200 becomes 255.
                    V.ForEachAsDouble((value, position) =>
                    {
                        *value = Math.Min(*value * ratio, 255);
                    });
                }

                V.ConvertTo(hsvCh[2], hsvCh[2].Type());

                Cv2.Merge(hsvCh, hsvImg);
                foreach (var channel in hsvCh) channel.Dispose();
                V.Dispose();
                correctedImage = hsvImg.CvtColor(ColorConversionCodes.HSV2BGR);
            }

            request.OriginalImage?.Unload();

            return new GammaCorrectionResponse
            {
                CorrectedImage = new TrafficLaneImage(() => correctedImage),
                Ratio = ratio,
                RemainderRatio = remainderRatio,
            };
        }

        public RoadGamma GetRoadGamma(RoadGammaRequest request)
        {
            var pointsCount = request.ContourPoints?.Count;
            // Four to six contour points are accepted, which is the range GetCompatiblePoints
            // yields for two line segments.
            if (pointsCount == null || pointsCount < 4 || pointsCount > 6) throw new ArgumentOutOfRangeException("ContourPoints", $"Count: {pointsCount}");

            var size = new Size(request.MatchedRectangle.Width, request.MatchedRectangle.Height);
            using (var sourceimage = new Mat(request.OriginalImage.Source, request.MatchedRectangle).Clone())
            using (var mask = new Mat(size, MatType.CV_8UC1, Scalar.White))
            using (var capture = sourceimage.CvtColor(ColorConversionCodes.BGR2HSV).Split().Last())
            {
                // The mask starts all white and the polygon is filled black, so Mean averages only
                // the pixels outside the contour polygon. The double cast keeps the first channel
                // of the resulting Scalar.
                mask.FillConvexPoly(request.ContourPoints.Select(x => x.CvPoint), Scalar.Black);
                return new RoadGamma
                {
                    Average = (double)capture.Mean(mask)
                };
            }
        }
    }
}
