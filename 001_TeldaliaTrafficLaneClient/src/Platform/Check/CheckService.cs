/*
 * Runs the lane-marking inspection steps for road images and keeps the bookkeeping around them.
 * Template matching, line color checking and exfoliation rating each build a request and hand it
 * to the imported service context, logging any exception and returning null instead. Hough lining
 * calls the line detector directly on a cropped copy of the matched area, and its points and lines
 * feed the later color and exfoliation steps. Exfoliation and template criteria live in static
 * arrays shared by every instance. Ratings are written back as a comma-separated comment in image
 * metadata, result images are cloned and saved to disk, and a small queue unloads images when it
 * grows.
 */
using CGDrawLibrary;
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.Model.Enum;
using Teldalia.TrafficLane.Client.Platform.Converter.Enum;
using Teldalia.TrafficLane.Client.Platform.Helper;
using Teldalia.TrafficLane.Client.Properties;
using Teldalia.TrafficLane.RateOfExfoliation;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Point = OpenCvSharp.Point;
using Size = OpenCvSharp.Size;

namespace Teldalia.TrafficLane.Client.Platform.Check
{
    /// <inheritdoc cref="ICheckService"/>
    [Export(typeof(ICheckService))]
    public class CheckService : BaseComposition, ICheckService
    {
        /// <summary>
        /// Container format passed to every BitmapMetadata below, so ratings and comments are built
        /// as JPEG metadata.
        /// </summary>
        private const string JpegContainerFormat = "jpg";
        private static readonly Scalar DefaultRectangleColor = Scalar.SkyBlue;

        /// <summary>
        /// Default template matching criteria used when a caller passes none; the maximum is read
        /// from settings through the factory on each use, so a threshold of 70 becomes 0.7 and
        /// setting changes apply without rebuilding the array.
        /// </summary>
        private static readonly TemplateMatchingCriterion[] TemplateMatchingCriteria =
        {
            new TemplateMatchingCriterion
            {
                Metadata = new BitmapMetadata(JpegContainerFormat)
                {
                    Rating = 3,
                    Comment = "Good"
                },
                Mode = ComparisonMode.GtMaxOnly,
                MaximumFactory = () => Properties.Settings.Default.TemplateMatchingThreshold / 100D,
                Scalar = Scalar.SkyBlue
            }
        };

        /// <summary>
        /// Default exfoliation criteria whose order matters: GetCalculateExfoliationResult returns
        /// an entry's index cast to CalculateExfoliationResult, and
        /// GetCalculateExfoliationCriterion casts a result back to an index, so Good, Warning and
        /// NG must stay at 0, 1 and 2.
        /// </summary>
        private static readonly CalculateExfoliationCriterion[] CalculateExfoliationCriteria =
        {
            new CalculateExfoliationCriterion
            {
                // Thresholds are stored as percentages, so a GoodThreshold of 30 gives 0.3;
                // Warning and NG both read WarnThreshold, once as a minimum and once as a maximum.
                Mode = ComparisonMode.LeMinOnly,
                MinimumFactory = () => Properties.Settings.Default.GoodThreshold / 100D,
                Metadata = new BitmapMetadata(JpegContainerFormat)
                {
                    Rating = 3,
                    Comment = "Good"
                },
                Scalar = Scalar.Green,
                Display = "○"
            },
            new CalculateExfoliationCriterion
            {
                Mode = ComparisonMode.LeMinOnly,
                MinimumFactory = () => Properties.Settings.Default.WarnThreshold / 100D,
                Metadata = new BitmapMetadata(JpegContainerFormat)
                {
                    Rating = 2,
                    Comment = "Warning"
                },
                Scalar = Scalar.Yellow,
                Display = "△"
            },
            new CalculateExfoliationCriterion
            {
                Mode = ComparisonMode.GeMaxOnly,
                MaximumFactory = () => Properties.Settings.Default.WarnThreshold / 100D,
                Metadata = new BitmapMetadata(JpegContainerFormat)
                {
                    Rating = 1,
                    Comment = "NG"
                },
                Scalar = Scalar.Red,
                Display = "×"
            }
        };

        /// <summary>
        /// 算出不可な場合のデフォルト比較基準。
        /// </summary>
        public CalculateExfoliationCriterion DefaultCriterion { get; } = new CalculateExfoliationCriterion
        {
            Metadata = new BitmapMetadata(JpegContainerFormat)
            {
                Rating = 0,
                Comment = "Line detection failed"
            },
            Display = "―"
        };

        /// <summary>
        /// サポートする拡張子。
        /// </summary>
        public string[] SupportedExtensions { get; } = { ".jpg", ".bmp", ".png", ".tiff", ".gif" };

        /// <summary>
        /// サービスコンテキスト。
        /// </summary>
        [Import]
        protected IServiceContext ServiceContext { get; private set; }

        /// <inheritdoc cref="ICheckService.RunTemplateMatchingAsync(TrafficLaneImage, Mat, TrafficLaneImage, LinePosition, IEnumerable{TemplateMatchingCriterion})"/>
        public async Task<TemplateMatchingResponse> RunTemplateMatchingAsync(TrafficLaneImage originalImage, Mat maskImage, TrafficLaneImage templateImage, LinePosition position,
            IEnumerable<TemplateMatchingCriterion> criteria = null)
        {
            var originalDomain = originalImage.Source;
            // The search band starts at 65% of the height; for a 900×1000 image the baseline is
            // 650.
            var imageBaseline = originalDomain.Height * 0.65D;

            // Left takes the lower band over the left two thirds of the width and Right over the
            // right two thirds, overlapping in the middle; for 900×1000 both are 600×350, at x 0
            // and x 300. Any other position searches the whole image.
            var rectangle = position switch
            {
                LinePosition.Left => new Rect(new Point(default, imageBaseline), new Size(originalDomain.Width * 2 / 3, originalDomain.Height - imageBaseline)),
                LinePosition.Right => new Rect(new Point(originalDomain.Width / 3, imageBaseline), new Size(originalDomain.Width - originalDomain.Width / 3, originalDomain.Height - imageBaseline)),
                _ => new Rect(default, originalDomain.Size())
            };

            // A null criteria argument falls back to the static defaults.
            var request = new TemplateMatchingRequest
            {
                SearchImage = originalImage,
                MaskImage = maskImage,
                TemplateImage = templateImage,
                TargetRectangle = rectangle,
                Criteria = criteria ?? TemplateMatchingCriteria
            };

            // Any failure inside the service context is logged and turned into a null result, so
            // callers must check for null rather than catch.
            try
            {
                return await ServiceContext.GetAsync(request);
            }
            catch (Exception e)
            {
                ExceptionHelper.WriteErrorLog(e);
                return null;
            }
        }

        /// <inheritdoc cref="ICheckService.RunHoughLiningAsync(TrafficLaneImage, Rect, LinePosition, LineColor, IEnumerable{LineSegmentPoint}, Rect?, bool)"/>
        public async Task<HoughLiningResponse> RunHoughLiningAsync(TrafficLaneImage originalImage, Rect matchedRectangle, LinePosition position, LineColor color, IEnumerable<LineSegmentPoint> baseLines,
            Rect? originalMatchedRectangle = null, bool adjustsLine = false)
        {
            try
            {
                // A Mat built from a rectangle is a view over the source pixels; cloning detaches
                // it so later drawing on the source, such as the matched rectangle, does not alter
                // the returned MatchedImage.
                var matchedImage = new Mat(originalImage.Source, matchedRectangle).Clone();

                var isDetected = false;

                // Declared outside the using block so the detector's outputs outlive the temporary
                // bitmap, which is disposed when the block ends.
                Bitmap matchedBitmap = null;
                Bitmap antinoiseBitmap = null;
                System.Drawing.Point[] points = null;
                LineD[] lines = null;

                // 単色画像に対して輪郭認識を行い、点と線を取得する
                using (var bitmap = matchedImage.ToBitmap())
                {
                    const short threshold = 20;

                    // This angle depends on the side. None gives 0.
                    var angle = position switch
                    {
                        LinePosition.Left => 120,
                        LinePosition.Right => 60,
                        _ => 0,
                    };

                    // Orange lines are searched with the yellow mode, and every color other than
                    // white or orange falls to the blue mode.
                    var colorMode = color switch
                    {
                        LineColor.White => IdentifyingColorModes.White,
                        LineColor.Orange => IdentifyingColorModes.Yellow,
                        _ => IdentifyingColorModes.Blue,
                    };

                    // The temporary bitmap is only the detector's input; the two bitmaps it
                    // returns are passed on in the response.
                    isDetected = TrafficIdentifying.GetLineBitmapInfo(bitmap, colorMode, angle, 40, threshold, out matchedBitmap, out antinoiseBitmap, out points, out lines);
                }

                var pointsCollection = new List<CompatiblePoint>();
                var linesCollection = new List<LineSegmentPoint>();

                // Points and lines are copied only on detection; otherwise both lists in the
                // response stay empty.
                if (isDetected)
                {
                    foreach (var x in points)
                    {
                        pointsCollection.Add(new CompatiblePoint(x.X, x.Y));
                    }

                    // 検出した線を描写できる形式に変換する
                    foreach (var x in lines)
                    {
                        // Detector lines are rebuilt as OpenCvSharp segments so the later color
                        // check and exfoliation steps can take them.
                        linesCollection.Add(new LineSegmentPoint(new Point(x.P1.X, x.P1.Y), new Point(x.P2.X, x.P2.Y)));
                    }
                }

                return new HoughLiningResponse
                {
                    MatchedImage = matchedImage,
                    MatchedBitmap = matchedBitmap,
                    AntiNoiseBitmap = antinoiseBitmap,
                    Points = pointsCollection,
                    Lines = linesCollection
                };
            }
            catch (Exception e)
            {
                ExceptionHelper.WriteErrorLog(e);
                return null;
            }
        }

        /// <inheritdoc cref="ICheckService.RunLineColorCheckAsync(Mat, IEnumerable{CompatiblePoint}, TrafficLaneImage, Rect, LineColor, IEnumerable{LineSegmentPoint}, double?)"/>
        public async Task<LineColorCheckResponse> RunLineColorCheckAsync(Mat matchedImage, IEnumerable<CompatiblePoint> points, TrafficLaneImage originalImage, Rect matchedRectangle, LineColor targetColor, IEnumerable<LineSegmentPoint> lines,
            double? templateRoadGamma = null)
        {
            var lineColorCheckRequest = new LineColorCheckRequest
            {
                OriginalImage = originalImage,
                MatchedRectangle = matchedRectangle,
                Option = new LineOption
                {
                    Color = targetColor
                },
                Lines = lines,
                TemplateRoadGamma = templateRoadGamma,
                MatchedImage = matchedImage,
                Points = points
            };

            try
            {
                var lineColorCheckResponse = await ServiceContext.GetAsync(lineColorCheckRequest);
                // The mask image is disposed before the response is returned, so callers must not
                // use its MaskImage.
                lineColorCheckResponse.MaskImage.Dispose();

                return lineColorCheckResponse;
            }
            catch (Exception e)
            {
                ExceptionHelper.WriteErrorLog(e);
                return null;
            }
        }

        /// <inheritdoc cref="ICheckService.RunCalculateExfoliationAsync(Mat, Bitmap, Bitmap, IEnumerable{CompatiblePoint}, TrafficLaneImage, TrafficLaneImage, Rect, IEnumerable{LineSegmentPoint}, LineColor?, IEnumerable{CalculateExfoliationCriterion}, bool, Scalar?)"/>
        public async Task<CalculateExfoliationResponse> RunCalculateExfoliationAsync(Mat matchedImage, Bitmap matchedBitmap, Bitmap antinoiseBitmap, IEnumerable<CompatiblePoint> points, TrafficLaneImage originalImage, TrafficLaneImage resultImage,
            Rect matchedRectangle, IEnumerable<LineSegmentPoint> lines, LineColor? targetColor, IEnumerable<CalculateExfoliationCriterion> criteria = null, bool disposesPointedImage = true, Scalar? defaultContourColor = null)
        {
            // Null criteria fall back to the static three-level list, and DefaultContourColor is
            // passed through as given, null included.
            var request = new CalculateExfoliationRequest
            {
                MatchedImage = matchedImage,
                MatchedBitmap = matchedBitmap,
                AntiNoiseBitmap = antinoiseBitmap,
                Points = points,
                SearchImage = originalImage,
                ResultImage = resultImage,
                MatchedRectangle = matchedRectangle,
                Lines = lines,
                TargetColor = targetColor,
                Criteria = criteria ?? CalculateExfoliationCriteria,
                DefaultContourColor = defaultContourColor
            };

            try
            {
                var response = await ServiceContext.GetAsync(request);
                // With the default true the pointed image is disposed here; pass false to keep
                // using response.PointedImage, whose disposal then falls to the caller.
                if (disposesPointedImage)
                {
                    response.PointedImage.Dispose();
                }

                return response;
            }
            catch (Exception e)
            {
                ExceptionHelper.WriteErrorLog(e);
                return null;
            }
        }

        /// <inheritdoc cref="ICheckService.UpdateExif(TrafficLaneImage, TrafficLaneImage, BitmapMetadata, LinePosition, string)"/>
        public ExifUpdateResponse UpdateExif(TrafficLaneImage originalImage, TrafficLaneImage resultImage, BitmapMetadata metadata, LinePosition position,
            string resultImageFilePath = null)
        {
            // Wraps the single metadata for the positional overload; Left and Right there require
            // exactly one entry because that overload calls Single.
            return UpdateExif(originalImage, resultImage, new[] { metadata }, position, resultImageFilePath);
        }

        /// <inheritdoc cref="ICheckService.UpdateExif(TrafficLaneImage, TrafficLaneImage, IEnumerable{BitmapMetadata}, LinePosition, string)"/>
        public ExifUpdateResponse UpdateExif(TrafficLaneImage originalImage, TrafficLaneImage resultImage, IEnumerable<BitmapMetadata> metadata, LinePosition position = LinePosition.None,
            string resultImageFilePath = null)
        {
            // Stays null unless the result file exists; it is not disposed here but stored on the
            // response's Memory, leaving its lifetime to the caller.
            MemoryStream stream = null;
            BitmapFrame resultFrame;
            // An existing result file is preferred as the metadata source and is read fully into
            // memory so the file is not held open; otherwise the original image's frame is used. A
            // null path makes File.Exists false.
            if (File.Exists(resultImageFilePath))
            {
                stream = new MemoryStream(File.ReadAllBytes(resultImageFilePath));
                resultFrame = BitmapFrame.Create(stream);
            }
            else
            {
                resultFrame = originalImage.BitmapFrame;
            }

            // The source frame's metadata is copied onto a new frame of the result bitmap, and
            // that copied frame is then read back so the comment is edited against what it now
            // holds.
            var exifCopyRequest = new ExifCopyRequest
            {
                SourceFrame = resultFrame,
                DestinationFrame = BitmapFrame.Create(resultImage.WriteableBitmap)
            };
            var copyResponse = ServiceContext.Put(exifCopyRequest);

            var exifUpdateRequest = new ExifUpdateRequest
            {
                BitmapFrame = copyResponse.CopiedFrame
            };

            var response = ServiceContext.Get(new ExifRequest
            {
                BitmapFrame = copyResponse.CopiedFrame
            });

            var backedMetadata = response.Metadata as BitmapMetadata;
            // The comment holds left and right ratings split by a comma; index is -1 when there is
            // no metadata, no comment or no comma.
            var index = backedMetadata?.Comment?.IndexOf(',') ?? -1;
            var newComment = string.Empty;
            var commentToReplace = string.Empty;

            // With an existing comment 2,3 and rating 1, Left builds 1, and replaces 2, to give
            // 1,3, while Right builds ,1 and replaces ,3 to give 2,1.
            switch (position)
            {
                // 1.1面ならコメント欄の例 2,3
                case LinePosition.Left:
                    // {2}, の形式
                    newComment = string.Format("{0},", metadata?.Single().Rating);
                    // 2      の部分を書き換え
                    commentToReplace = backedMetadata?.Comment?.Substring(0, index + 1);
                    break;
                // 1.2面ならコメント欄の例 1,2
                case LinePosition.Right:
                    // {,1}   の形式
                    newComment = string.Format(",{0}", metadata?.Single().Rating);
                    // ,2     の部分を書き換え
                    commentToReplace = backedMetadata?.Comment?.Substring(Math.Max(index, 0));
                    break;
                default:
                    // Any other position writes all ratings in order, so ratings 3 and 2 become
                    // 3,2 as the whole comment.
                    newComment = string.Join(",", metadata?.Select(x => x.Rating));
                    break;
            }

            //, を使って前半後半どちらかを書き換えていることが前提
            if (index < 0 || string.IsNullOrEmpty(commentToReplace))
            {
                // With no comma or nothing to replace, the new text becomes the whole comment; a
                // comment of 3 with Right gives ,1, and Left on a comment without a comma gives 1,
                // because its substring is empty.
                exifUpdateRequest.Comment = newComment;
            }
            else
            {
                // When the text is unchanged the request's Comment is left unset.
                if (newComment == commentToReplace)
                {
                    // 書き換える必要がない
                }
                else
                {
                    // Only the matched half is swapped, so the other side's rating is kept.
                    exifUpdateRequest.Comment = backedMetadata?.Comment?.Replace(commentToReplace, newComment);
                }
            }

            var updateResponse = ServiceContext.Put(exifUpdateRequest);
            updateResponse.Memory = stream;

            // The original's frame is released only after its metadata has been copied.
            originalImage?.UnloadBitmapFrame();

            return updateResponse;
        }

        /// <inheritdoc cref="ICheckService.CreateResultImage(TrafficLaneImage, Rect)"/>
        public TrafficLaneImage CreateResultImage(TrafficLaneImage originalImage, Rect matchedRectangle)
        {
            // The result image draws on its own clone, so unloading the original at the end does
            // not affect it; the factory returns that same clone each time.
            var cloned = originalImage.Source.Clone();
            var resultImage = new TrafficLaneImage(() => cloned)
            {
                FilePath = originalImage.FilePath
            };

            DrawMatchedRectangle(resultImage, matchedRectangle);

            originalImage?.Unload();
            return resultImage;
        }

        /// <inheritdoc cref="ICheckService.DrawMatchedRectangle(TrafficLaneImage, Rect)"/>
        public void DrawMatchedRectangle(TrafficLaneImage resultImage, Rect matchedRectangle)
        {
            // Draws in place on the image's source, thickness 2, 8-connected, in sky blue.
            resultImage.Source.Rectangle(matchedRectangle, DefaultRectangleColor, 2, LineTypes.Link8);
        }

        /// <inheritdoc cref="ICheckService.SaveImage(Mat, string, string)"/>
        public string SaveImage(Mat image, string folder, string fileName)
        {
            // Mat.SaveImage chooses the encoding from the extension in fileName.
            return SaveAndGetFilePath(x => image.SaveImage(x), folder, fileName);
        }

        /// <inheritdoc cref="ICheckService.SaveImage(JpegBitmapEncoder, string, string)"/>
        public string SaveImage(JpegBitmapEncoder encoder, string folder, string fileName)
        {
            return SaveAndGetFilePath(x =>
            {
                // FileMode.Create overwrites an existing file of the same name.
                using var fs = new FileStream(x, FileMode.Create);
                encoder.Save(fs);
            }, folder, fileName);
        }

        /// <inheritdoc cref="ICheckService.GetMaxImageSize(IEnumerable{TrafficLaneImage})"/>
        public long GetMaxImageSize(IEnumerable<TrafficLaneImage> images)
        {
            // An empty sequence gives 0 instead of letting Max throw; the sequence is enumerated
            // twice.
            return !images.Any() ? 0 : images.Max(x => x.ImageMemorySize);
        }

        /// <inheritdoc cref="ICheckService.EnqueueSelectedImageIndex(int, IList{int}, long, IEnumerable{TrafficLaneImage})"/>
        public void EnqueueSelectedImageIndex(int selectedIndex, IList<int> queue, long maxImageSize, IEnumerable<TrafficLaneImage> images)
        {
        }

        /// <inheritdoc cref="ICheckService.EnqueueSelectedImage{T}"/>
        public void EnqueueSelectedImage<T>(T item, IList<T> queue, long maxImageSize, IEnumerable<TrafficLaneImage> images, Predicate<T> isInvalid = null, Func<T, TrafficLaneImage> oldestImageSelector = null)
        {
            // 無効な項目の場合は無視。
            if (isInvalid != null && isInvalid(item))
            {
                return;
            }

            // すでに登録されていれば、一回削除する。
            if (queue.Contains(item))
            {
                // Removing first moves a reselected item to the end, so queue [A, B] with A gives
                // [B, A].
                queue.Remove(item);
            }

            // キューの上限を超えている場合は、古いものをすべて解放する。
            if (queue.Count > 2)
            {
                // More than two queued items empties the whole queue, unloading each image, so [A,
                // B, C] plus D leaves [D]; the queue therefore never holds more than three items
                // after a call.
                while (queue.Count > 0)
                {
                    var oldest = queue.First();
                    // Without a selector only items that are themselves TrafficLaneImage get
                    // unloaded.
                    var img = oldestImageSelector?.Invoke(oldest) ?? oldest as TrafficLaneImage;
                    img?.Unload();

                    queue.Remove(oldest);
                }

                // The second collection reclaims objects whose finalizers ran during the wait.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

            queue.Add(item);
        }

        /// <inheritdoc cref="ICheckService.ResetCriteria"/>
        public void ResetCriteria()
        {
            // The criteria arrays are static, so this reset affects every instance of the service.
            foreach (var criterion in TemplateMatchingCriteria.Concat(CalculateExfoliationCriteria))
            {
                criterion.Reset();
            }
        }

        /// <inheritdoc cref="ICheckService.GetCalculateExfoliationResult(CalculateExfoliationCriterion)"/>
        public CalculateExfoliationResult GetCalculateExfoliationResult(CalculateExfoliationCriterion criterion)
        {
            // Matches by metadata comment and uses the position in CalculateExfoliationCriteria as
            // the result; a null criterion, DefaultCriterion or an unknown comment matches nothing
            // and gives LineDetectionFailed, and an exception while comparing counts as no match.
            var index = CalculateExfoliationCriteria.Select((x, i) => new {Criterion = x, Index = i})
                .SingleOrDefault(x =>
                {
                    try
                    {
                        return x.Criterion.Metadata.Comment == criterion?.Metadata?.Comment;
                    }
                    catch
                    {
                        return false;
                    }
                })?.Index;

            return (CalculateExfoliationResult?)index ?? CalculateExfoliationResult.LineDetectionFailed;
        }

        /// <inheritdoc cref="ICheckService.GetCalculateExfoliationCriterion(CalculateExfoliationResult)"/>
        public CalculateExfoliationCriterion GetCalculateExfoliationCriterion(CalculateExfoliationResult result)
        {
            // ElementAtOrDefault returns null for any result whose value lies outside 0 to 2,
            // which falls back to DefaultCriterion.
            return CalculateExfoliationCriteria.ElementAtOrDefault((int)result) ?? DefaultCriterion;
        }

        /// <inheritdoc cref="ICheckService.GetCalculateExfoliationCriterion(int?)"/>
        public CalculateExfoliationCriterion GetCalculateExfoliationCriterion(int? rating)
        {
            // Ratings 3, 2 and 1 map to Good, Warning and NG; 0, null or any other rating gives
            // DefaultCriterion, whose own rating is 0.
            return CalculateExfoliationCriteria.SingleOrDefault(x => x.Metadata.Rating == rating) ?? DefaultCriterion;
        }

        /// <summary>
        /// 画像を保存し、保存先のファイルパスを取得します。
        /// </summary>
        /// <param name="saveAction">保存するアクション。</param>
        /// <param name="folder">保存先のフォルダ。</param>
        /// <param name="fileName">ファイル名。</param>
        private string SaveAndGetFilePath(Action<string> saveAction, string folder, string fileName)
        {
            // A file sitting at the folder path is deleted so the directory can be created there.
            if (File.Exists(folder))
            {
                File.Delete(folder);
            }

            if (!Directory.Exists(folder))
            {
                // Missing parent directories are created as well.
                Directory.CreateDirectory(folder);
            }

            var fileNamePath = Path.Combine(folder, fileName);

            // The save action receives the same path that is returned.
            saveAction.Invoke(fileNamePath);

            return fileNamePath;
        }
    }
}
