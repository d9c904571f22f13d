using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using OpenCvSharp;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.Model.Enum;
using Teldalia.TrafficLane.Client.Platform.Converter.Enum;

namespace Teldalia.TrafficLane.Client.Platform.Check
{
    /// <summary>
    /// 区画線の診断（テンプレートマッチング、ハフ変換、色判定、剥離率算出）と結果画像の保存を行うサービスです。
    /// </summary>
    public interface ICheckService
    {
        /// <summary>
        /// 算出不可な場合のデフォルト比較基準。
        /// </summary>
        CalculateExfoliationCriterion DefaultCriterion { get; }

        /// <summary>
        /// サポートする拡張子（小文字、ドット付き）。
        /// </summary>
        string[] SupportedExtensions { get; }

        /// <summary>
        /// 検索画像の区画線位置に応じた領域でテンプレートマッチングを行います。失敗時は null を返します。
        /// </summary>
        /// <param name="originalImage">検索画像</param>
        /// <param name="maskImage">マスク画像</param>
        /// <param name="templateImage">テンプレート画像</param>
        /// <param name="position">区画線位置</param>
        /// <param name="criteria">比較基準（省略時は既定の基準）</param>
        Task<TemplateMatchingResponse> RunTemplateMatchingAsync(TrafficLaneImage originalImage, Mat maskImage, TrafficLaneImage templateImage, LinePosition position,
            IEnumerable<TemplateMatchingCriterion> criteria = null);

        /// <summary>
        /// マッチ領域の区画線の点と線を検出します。失敗時は null を返します。
        /// </summary>
        /// <param name="originalImage">検索画像</param>
        /// <param name="matchedRectangle">マッチ領域</param>
        /// <param name="position">区画線位置</param>
        /// <param name="color">区画線の色</param>
        /// <param name="baseLines">テンプレートの基準線</param>
        /// <param name="originalMatchedRectangle">テンプレートのマッチ領域</param>
        /// <param name="adjustsLine">線を補正するか</param>
        Task<HoughLiningResponse> RunHoughLiningAsync(TrafficLaneImage originalImage, Rect matchedRectangle, LinePosition position, LineColor color, IEnumerable<LineSegmentPoint> baseLines,
            Rect? originalMatchedRectangle = null, bool adjustsLine = false);

        /// <summary>
        /// マッチ領域の区画線の色を判定します。失敗時は null を返します。
        /// </summary>
        /// <param name="matchedImage">マッチ領域の画像</param>
        /// <param name="points">検出した点</param>
        /// <param name="originalImage">検索画像</param>
        /// <param name="matchedRectangle">マッチ領域</param>
        /// <param name="targetColor">判定する色</param>
        /// <param name="lines">検出した線</param>
        /// <param name="templateRoadGamma">テンプレートの路面ガンマ値</param>
        Task<LineColorCheckResponse> RunLineColorCheckAsync(Mat matchedImage, IEnumerable<CompatiblePoint> points, TrafficLaneImage originalImage, Rect matchedRectangle, LineColor targetColor, IEnumerable<LineSegmentPoint> lines,
            double? templateRoadGamma = null);

        /// <summary>
        /// 剥離率を算出し、診断基準と照合します。失敗時は null を返します。
        /// </summary>
        /// <param name="matchedImage">マッチ領域の画像</param>
        /// <param name="matchedBitmap">マッチ領域の 2 値画像</param>
        /// <param name="antinoiseBitmap">ノイズ除去後の画像</param>
        /// <param name="points">検出した点</param>
        /// <param name="originalImage">検索画像</param>
        /// <param name="resultImage">結果画像</param>
        /// <param name="matchedRectangle">マッチ領域</param>
        /// <param name="lines">検出した線</param>
        /// <param name="targetColor">区画線の色</param>
        /// <param name="criteria">診断基準（省略時は既定の基準）</param>
        /// <param name="disposesPointedImage">応答の点描画像を破棄するか</param>
        /// <param name="defaultContourColor">輪郭の既定色</param>
        Task<CalculateExfoliationResponse> RunCalculateExfoliationAsync(Mat matchedImage, Bitmap matchedBitmap, Bitmap antinoiseBitmap, IEnumerable<CompatiblePoint> points, TrafficLaneImage originalImage, TrafficLaneImage resultImage,
            Rect matchedRectangle, IEnumerable<LineSegmentPoint> lines, LineColor? targetColor, IEnumerable<CalculateExfoliationCriterion> criteria = null, bool disposesPointedImage = true, Scalar? defaultContourColor = null);

        /// <summary>
        /// 結果画像の EXIF に、区画線位置の評価を書き込みます。
        /// </summary>
        /// <param name="originalImage">検索画像</param>
        /// <param name="resultImage">結果画像</param>
        /// <param name="metadata">評価</param>
        /// <param name="position">区画線位置</param>
        /// <param name="resultImageFilePath">保存済みの結果画像のパス</param>
        ExifUpdateResponse UpdateExif(TrafficLaneImage originalImage, TrafficLaneImage resultImage, BitmapMetadata metadata, LinePosition position,
            string resultImageFilePath = null);

        /// <summary>
        /// 結果画像の EXIF に、評価を書き込みます。
        /// </summary>
        /// <param name="originalImage">検索画像</param>
        /// <param name="resultImage">結果画像</param>
        /// <param name="metadata">評価（位置が無い場合は順にカンマで連結）</param>
        /// <param name="position">区画線位置</param>
        /// <param name="resultImageFilePath">保存済みの結果画像のパス</param>
        ExifUpdateResponse UpdateExif(TrafficLaneImage originalImage, TrafficLaneImage resultImage, IEnumerable<BitmapMetadata> metadata, LinePosition position = LinePosition.None,
            string resultImageFilePath = null);

        /// <summary>
        /// マッチ領域の矩形を描いた結果画像を作ります。
        /// </summary>
        /// <param name="originalImage">検索画像</param>
        /// <param name="matchedRectangle">マッチ領域</param>
        TrafficLaneImage CreateResultImage(TrafficLaneImage originalImage, Rect matchedRectangle);

        /// <summary>
        /// 結果画像にマッチ領域の矩形を描きます。
        /// </summary>
        /// <param name="resultImage">結果画像</param>
        /// <param name="matchedRectangle">マッチ領域</param>
        void DrawMatchedRectangle(TrafficLaneImage resultImage, Rect matchedRectangle);

        /// <summary>
        /// 画像を保存し、保存先のファイルパスを返します。
        /// </summary>
        /// <param name="image">画像</param>
        /// <param name="folder">保存先のフォルダ</param>
        /// <param name="fileName">ファイル名</param>
        string SaveImage(Mat image, string folder, string fileName);

        /// <summary>
        /// エンコーダの画像を保存し、保存先のファイルパスを返します。
        /// </summary>
        /// <param name="encoder">エンコーダ</param>
        /// <param name="folder">保存先のフォルダ</param>
        /// <param name="fileName">ファイル名</param>
        string SaveImage(JpegBitmapEncoder encoder, string folder, string fileName);

        /// <summary>
        /// 画像のメモリサイズの最大値を返します。
        /// </summary>
        /// <param name="images">画像</param>
        long GetMaxImageSize(IEnumerable<TrafficLaneImage> images);

        /// <summary>
        /// 既定の比較基準を設定から読み直します。
        /// </summary>
        void ResetCriteria();

        /// <summary>
        /// 診断基準から診断結果を求めます。
        /// </summary>
        /// <param name="criterion">診断基準</param>
        CalculateExfoliationResult GetCalculateExfoliationResult(CalculateExfoliationCriterion criterion);

        /// <summary>
        /// 診断結果から診断基準を求めます。
        /// </summary>
        /// <param name="result">診断結果</param>
        CalculateExfoliationCriterion GetCalculateExfoliationCriterion(CalculateExfoliationResult result);

        /// <summary>
        /// 評価（レーティング）から診断基準を求めます。
        /// </summary>
        /// <param name="rating">評価</param>
        CalculateExfoliationCriterion GetCalculateExfoliationCriterion(int? rating);
    }
}
