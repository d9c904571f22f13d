/*
 * Measures what percentage of a lane polygon in a matched image is painted in the requested line
 * color. The HSV thresholds for each color sit in a static table, and the static
 * LineColorCheckMode setter replaces that table, so the chosen mode applies to every instance and
 * every later Run. Run optionally gamma-corrects the image through IGammaCorrectionManager and
 * builds an HSV mask with GetMaskImage. It keeps only the mask pixels inside the polygon, then
 * divides the area of the kept regions by the polygon's area.
 */
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.Model.Enum;
using OpenCvSharp;
using System;
using System.ComponentModel.Composition;
using System.Linq;

using CompatiblePoints = System.Collections.Generic.List<Teldalia.TrafficLane.Checker.Model.CompatiblePoint>;

namespace Teldalia.TrafficLane.Checker.Detection
{
    /// <summary>
    /// In the setter, Non selects the same thresholds as ForAuto; ForModify widens the white and
    /// orange ranges.
    /// </summary>
    public enum LineColorCheckModes
    {
        Non = 0,        // Non-Check
        ForAuto,        // for AutoWhiteCheck
        ForModify       // for ModifyWhiteCheck
    }

    public class LineColorCheckManager : ILineColorCheckManager
    {
        private readonly ICalculateExfoliationManager calculateExfoliationManager;
        private readonly IGammaCorrectionManager gammaCorrectionManager;

        public LineColorCheckManager(ICalculateExfoliationManager calculateExfoliationManager, IGammaCorrectionManager gammaCorrectionManager)
        {
            this.calculateExfoliationManager = calculateExfoliationManager;
            this.gammaCorrectionManager = gammaCorrectionManager;
        }

        /// <summary>
        /// Initial thresholds, used only until LineColorCheckMode is first assigned: the ForAuto
        /// set, as the initial mode reports.
        /// </summary>
        private static LineColorCheckParameter[] parametersByMode = new LineColorCheckParameter[]
        {
            new LineColorCheckParameter()
            {
                Color = LineColor.White,
                HueLower = 0, HueUpper = 255,
                SaturationLower = 0, SaturationUpper = 80,
                ValueLower = 50, ValueUpper = 255
            },
            new LineColorCheckParameter()
            {
                Color = LineColor.Orange,
                HueLower = 0, HueUpper = 50,
                SaturationLower = 50, SaturationUpper = 255,
                ValueLower = 21, ValueUpper = 255
            }
        };

        /// <summary>
        /// Writing this field directly, without the property, would leave parametersByMode
        /// unchanged.
        /// </summary>
        private static LineColorCheckModes lineColorCheckMode = LineColorCheckModes.ForAuto;

        public static LineColorCheckModes LineColorCheckMode
        {
            get { return lineColorCheckMode; }
            // Assigning a mode replaces the whole array instead of editing its entries, so a Run
            // that already read the old array keeps a consistent set of thresholds.
            set
            {
                lineColorCheckMode = value;

                switch (value)
                {
                    case LineColorCheckModes.Non:
                    case LineColorCheckModes.ForAuto:
                        parametersByMode = new LineColorCheckParameter[]
                        {
                            new LineColorCheckParameter()    // for ForAutoCheck-Mode
                            {
                                Color = LineColor.White,
                                HueLower = 0, HueUpper = 255,
                                SaturationLower = 0, SaturationUpper = 80,
                                ValueLower = 50, ValueUpper = 255
                            },
                            new LineColorCheckParameter()
                            {
                                Color = LineColor.Orange,
                                HueLower = 0, HueUpper = 50,
                                SaturationLower = 50, SaturationUpper = 255,
                                ValueLower = 21, ValueUpper = 255
                            }
                        };
                        break;

                    // Compared with ForAuto, white accepts saturation up to 150 and value from 20,
                    // and orange accepts saturation from 30 and value from 20, so paler or darker
                    // pixels also count.
                    case LineColorCheckModes.ForModify:
                        parametersByMode = new LineColorCheckParameter[]
                        {
                            new LineColorCheckParameter()    // for ForModifyCheck-Mode
                            {
                                Color = LineColor.White,
                                HueLower = 0, HueUpper = 255,
                                SaturationLower = 0, SaturationUpper = 150,
                                ValueLower = 20, ValueUpper = 255
                            },
                            new LineColorCheckParameter()
                            {
                                Color = LineColor.Orange,
                                HueLower = 0, HueUpper = 50,
                                SaturationLower = 30, SaturationUpper = 255,
                                ValueLower = 20, ValueUpper = 255
                            }
                        };
                        break;

                    // An undefined enum value still updates the mode but keeps the previous
                    // thresholds.
                    default:
                        break;
                }
            }
        }

        private static LineColorCheckParameter[] Parameters => parametersByMode;


        /// <summary>
        /// Needs exactly two Lines (a null Lines also fails) and exactly one threshold entry for
        /// Option.Color; a missing Option or an unknown color throws ArgumentOutOfRangeException,
        /// and a duplicated color throws InvalidOperationException.
        /// </summary>
        public LineColorCheckResponse Run(LineColorCheckRequest request)
        {
            if (request.Lines?.Count() != 2)
            {
                throw new ArgumentOutOfRangeException(nameof(request.Lines), $"Count: {request.Lines?.Count()}");
            }

            var parameter = Parameters.SingleOrDefault(x => x.Color == request.Option?.Color);
            if (parameter == null)
            {
                throw new ArgumentOutOfRangeException(nameof(request.Option), $"Color: {request.Option?.Color}");
            }

            // The check image has the matched rectangle's size, so Points are drawn in that
            // rectangle's coordinates.
            var size = new Size(request.MatchedRectangle.Width, request.MatchedRectangle.Height);

            var compatiblePoints = request.Points.ToList();
            var contourPoints = compatiblePoints.Select(x => x.CvPoint).ToArray();
            // The polygon area is the divisor of Rate; a degenerate polygon gives 0, which makes
            // Rate NaN or infinity under double division.
            var contourArea = Cv2.ContourArea(contourPoints);

            var gammaCorrectionRequest = new GammaCorrectionRequest()
            {
                OriginalImage = request.OriginalImage,
                MatchedRectangle = request.MatchedRectangle,
                ContourPoints = compatiblePoints,
                TemplateRoadGamma = request.TemplateRoadGamma ?? default
            };
            var sourceImage = request.MatchedImage;
            // Without TemplateRoadGamma the matched image is cloned, so the using block disposes
            // only the copy and never the request's image.
            using (var colorImage = request.TemplateRoadGamma != null ? gammaCorrectionManager.Run(gammaCorrectionRequest).CorrectedImage.Source : sourceImage.Clone())
            {
                using (var maskImage = GetMaskImage(colorImage, parameter.HueLower, parameter.HueUpper, parameter.SaturationLower, parameter.SaturationUpper, parameter.ValueLower, parameter.ValueUpper))
                {
                    var checkImage = new Mat(size, maskImage.Type(), Scalar.Black);
                    checkImage.FillConvexPoly(contourPoints, Scalar.White);
                    // With checkImage as its own mask, CopyTo copies mask pixels only where the
                    // polygon was filled, so checkImage ends up as the mask ANDed with the
                    // polygon.
                    maskImage.CopyTo(checkImage, checkImage);

                    // Sums the outer contour areas of the painted pixels less the areas of the holes
                    // inside them (the second level of the two-level hierarchy).
                    checkImage.FindContours(out var contours, out var hierarchy, RetrievalModes.CComp, ContourApproximationModes.ApproxTC89L1);
                    var whiteArea = contours.Select((x, i) => hierarchy[i].Parent < 0 ? Cv2.ContourArea(x) : -Cv2.ContourArea(x)).Sum();
                    // Example: a polygon of area 2000 with 500 of it in range gives Rate 25.
                    // checkImage is not disposed here; the response's MaskImage factory returns
                    // it.
                    return new LineColorCheckResponse()
                    {
                        MaskImage = new TrafficLaneImage(() => checkImage),
                        Rate = whiteArea * 100 / contourArea,
                        ContourPoints = compatiblePoints
                    };
                }
            }
        }

        /// <summary>
        /// Returns a new single-channel 8-bit mask that is 255 where hue, saturation and value all
        /// fall within their ranges and 0 elsewhere; the caller disposes it.
        /// </summary>
        private Mat GetMaskImage(Mat source, int ch1Lower, int ch1Upper, int ch2Lower, int ch2Upper, int ch3Lower, int ch3Upper)
        {
            // OpenCV's 8-bit HSV stores hue as 0 to 179, so a hue upper bound of 255 accepts every
            // hue.
            var hsvMat = source.CvtColor(ColorConversionCodes.BGR2HSV);

            var binaryMat = new Mat(256, 1, MatType.CV_8UC3);
            var lowerRange = new int[] { ch1Lower, ch2Lower, ch3Lower };
            var upperRange = new int[] { ch1Upper, ch2Upper, ch3Upper };
            var indexer = binaryMat.GetGenericIndexer<Vec3b>();
            for (var i = 0; i < 256; i++)
            {
                var pixel = indexer[i];
                for (var ch = 0; ch < 3; ch++)
                {
                    // A lower bound above the upper bound selects the wrapped range: lower 170
                    // with upper 10 keeps 0 to 10 and 170 to 255.
                    pixel[ch] = lowerRange[ch] <= upperRange[ch]
                        ? (lowerRange[ch] <= i && i <= upperRange[ch]) ? (byte)255 : (byte)0
                        : (i <= upperRange[ch] || lowerRange[ch] <= i) ? (byte)255 : (byte)0;
                }
                indexer[i] = pixel;
            }

            // The table maps each channel separately, turning every HSV pixel in place into 0 or
            // 255 per channel.
            Cv2.LUT(hsvMat, binaryMat, hsvMat);

            var hsv = hsvMat.Split();
            var maskMat = new Mat();
            Cv2.BitwiseAnd(hsv[0], hsv[1], maskMat);
            // The second AND leaves 255 only where all three channels were in range.
            Cv2.BitwiseAnd(maskMat, hsv[2], maskMat);
            hsvMat.Dispose();
            binaryMat.Dispose();
            foreach (var channel in hsv) channel.Dispose();
            return maskMat;
        }
    }
}
