/*
 * Finds the best match of a template inside a target rectangle of a search image with OpenCV
 * MatchTemplate and reports it in full-image coordinates. The match is framed on a copy of the
 * search image, and the score map is rescaled to 8 bits on demand. The first criterion that
 * accepts the score picks the frame color and decides whether the template is blended with the
 * matched region. With a mask, the masked image is saved as a JPEG before matching.
 */
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.ComponentModel.Composition;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public class TemplateMatchingManager : ITemplateMatchingManager
    {
        private const double MaxInput = 255.0;

        /// <summary>
        /// テンプレートマッチング
        /// </summary>
        public TemplateMatchingResponse Run(TemplateMatchingRequest request)
        {
            double maxValue;
            double minValue;

            var searchImage = request.SearchImage;
            var templateImage = request.TemplateImage;
            var maskImage = request.MaskImage;

            Mat rawImage = null;
            if (maskImage == null)
            {
                // A Mat over TargetRectangle confines matching to that region; the score map is
                // (W−w+1) by (H−h+1).
                using (var targetImage = new Mat(searchImage.Source, request.TargetRectangle))
                {
                    rawImage = targetImage.MatchTemplate(templateImage.Source, request.Method);
                }
            }
            else
            {
                // マスクを適用
                using (var maskedImage = new Mat(request.TargetRectangle.Size, MatType.CV_8UC3, Scalar.Blue))
                {
                    // テスト的に
                    var outputFilePath = request.SearchImage.FilePath;
                    var directory = Path.GetDirectoryName(outputFilePath);
                    // The masked image goes to an AI/env folder beside the search image's file,
                    // named after that file plus _1.jpg, so every run with the same file writes
                    // the same path.
                    directory = Path.Combine(directory, "AI", "env");
                    Directory.CreateDirectory(directory);
                    var fileName = Path.GetFileNameWithoutExtension(outputFilePath);

                    // Only pixels where the mask is non-zero are copied from the search image.
                    searchImage.Source.CopyTo(maskedImage, maskImage);

                    using (var maskedRawImage = maskedImage.ToBitmap())
                    {
                        outputFilePath = Path.Combine(directory, fileName + "_1.jpg");
                        maskedRawImage.Save(outputFilePath, ImageFormat.Jpeg);
                    }

                    using (var partialSearchImage = new Mat(maskedImage, request.TargetRectangle))
                    {
                        rawImage = partialSearchImage.MatchTemplate(templateImage.Source, request.Method);                        
                    }
                }
            }            

            rawImage.MinMaxLoc(out minValue, out maxValue, out Point minPoint, out Point maxPoint);
            // maxPoint is relative to the target region: a target at (100,50) with maxPoint (12,7)
            // gives a template-sized rectangle at (112,57).
            var matchedRectangle = new Rect(maxPoint + request.TargetRectangle.Location, templateImage.Source.Size());

            // 評価していい場合で、テンプレート画像の変更をする場合
            var criterion = request.Criteria?.FirstOrDefault(x => x.MatchesOverride(maxValue));
            var matchedCriterion = criterion?.MatchedCriterion;
            // Drawing happens on a clone; the blend is taken before the frame is drawn, so the
            // border never enters the new template.
            var sourceImage = searchImage.Source.Clone();
            var blendedTemplateImage = matchedCriterion?.UpdatesTemplate == true
                ? GetBlendedTemplateImage(templateImage.Source, sourceImage, matchedRectangle, maxValue, matchedCriterion?.AlphaCorrection)
                : null;

            sourceImage.Rectangle(matchedRectangle, matchedCriterion?.Scalar ?? Scalar.SkyBlue, 2);

            // 評価していい場合で、テンプレート変更をする場合
            criterion?.Update(maxValue);

            return new TemplateMatchingResponse()
            {
                ResultImage = new TrafficLaneImage(() => sourceImage) { FilePath = searchImage.FilePath },
                RawImage = new TrafficLaneImage(() => GetGradationConvertedImage(rawImage, MatType.CV_8UC1, minValue, maxValue)),
                BlendedTemplateImage = blendedTemplateImage == null ? null : new TrafficLaneImage(() => blendedTemplateImage),
                MatchedRectangle = matchedRectangle,
                MinValue = minValue,
                MaxValue = maxValue,
                MatchedCriterion = matchedCriterion
            };
        }

        /// <summary>
        /// Maps min to 0 and max to 255: with min 0.2 and max 0.9, 0.55 becomes 127.5. Equal min
        /// and max make both factors non-finite.
        /// </summary>
        private Mat GetGradationConvertedImage(Mat source, MatType type, double min, double max)
        {
            var destination = new Mat(source.Size(), type);
            var slope = MaxInput / (max - min);
            var intercept = -1.0 * MaxInput * min / (max - min);
            source.ConvertTo(destination, type, slope, intercept);
            source.Dispose();   // 次の関数を実行すると型の不整合を起こすため
            return destination;
        }

        /// <summary>
        /// Weights the template by alpha: a score of 0.8 with a correction of 0.1 gives 90%
        /// template and 10% matched region; without a correction, alpha is the uncapped score.
        /// </summary>
        private Mat GetBlendedTemplateImage(Mat templateImage, Mat sourceImage, Rect matchedRectangle, double maxValue, double? alphaCorrection)
        {
            var matchedImage = new Mat(sourceImage, matchedRectangle);
            var dst = new Mat(templateImage.Size(), templateImage.Type());
            double alpha = alphaCorrection != null ? Math.Min(maxValue + alphaCorrection.Value, 1.0) : maxValue;
            Cv2.AddWeighted(templateImage, alpha, matchedImage, 1 - alpha, 0.0, dst, -1);
            matchedImage.Dispose();
            return dst;
        }
    }
}
