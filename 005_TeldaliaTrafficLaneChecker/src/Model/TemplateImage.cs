/*
 * An image used as a pass/fail template. Beside the lazily loaded source it inherits, it keeps the
 * reference line segments and, in ROI mode, the rectangle matched when the template was made.
 * IsTemplate tells template files apart by their existence on disk and their name.
 */
using OpenCvSharp;
using System.Collections.Generic;
using System.IO;

namespace Teldalia.TrafficLane.Checker.Model
{
    public class TemplateImage : TrafficLaneImage
    {
        /// <summary>
        /// このクラスで生成する合否判定用のテンプレートのファイルサフィックスです
        /// </summary>
        private const string TemplateSuffix = "Template";

        /// <summary>
        /// <see cref="TemplateImage"/> クラスのインスタンスを初期化します
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="baseLines">基準線</param>
        /// <param name="matchedRectangle">マッチした四角形 ROIモード使用時のみ</param>
        public TemplateImage(string filePath, IEnumerable<LineSegmentPoint> baseLines, Rect? matchedRectangle = default) : base(filePath, false)
        {
            this.BaseLines = baseLines;
            this.MatchedRectangle = matchedRectangle;
        }

        /// <summary>
        /// 基準線
        /// </summary>
        public IEnumerable<LineSegmentPoint> BaseLines { get; set; }

        /// <summary>
        /// テンプレート生成時のマッチ範囲　ROIモードのみ
        /// </summary>
        public Rect? MatchedRectangle { get; set; }



        public static bool IsTemplate(string filePath)
        {
            // Example: "lane01Template.png" matches, but "lane01Template.png.bak" does not,
            // because only the last extension is removed; the check is case-sensitive.
            return File.Exists(filePath) && Path.GetFileNameWithoutExtension(filePath).EndsWith(TemplateSuffix);
        }
    }
}
