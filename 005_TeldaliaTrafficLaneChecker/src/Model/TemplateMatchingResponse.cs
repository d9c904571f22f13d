using System;
using OpenCvSharp;

namespace Teldalia.TrafficLane.Checker.Model {
    /// <summary>
    /// This response owns its three images, and Dispose releases them.
    /// </summary>
    public class TemplateMatchingResponse : IDisposable {
        public TrafficLaneImage ResultImage { get; set; }

        public TrafficLaneImage RawImage { get; set; }

        public TrafficLaneImage BlendedTemplateImage { get; set; }

        public string SourceFileName {
            get => ResultImage.FileName;
            // The setters throw so that serializers treat these as derived fields and do not
            // round-trip them.
            set => throw new NotSupportedException($"Setting {nameof(SourceFileName)} is not supported");
        }

        public Rect MatchedRectangle { get; set; }

        public string RectangleData {
            get {
                // Copied to a local so that all four fields are read from the same value.
                Rect part = MatchedRectangle;
                return $"{part.X}, {part.Y}, {part.Width}, {part.Height}";
            }
            set => throw new NotSupportedException($"Setting {nameof(RectangleData)} is not supported");
        }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public TemplateMatchingCriterion MatchedCriterion { get; set; }

        /// <summary>
        /// Writes a single CSV row; the spaces are stripped from RectangleData so commas separate
        /// the fields, and numbers take a full stop whatever the culture. The statistics, rating
        /// and comment come out empty when they are not available.
        /// </summary>
        public override string ToString() => FormattableString.Invariant($"{SourceFileName},{RectangleData.Replace(" ", string.Empty)},{MinValue},{MaxValue},{MatchedCriterion?.AverageMaxValue},") +
            FormattableString.Invariant($"{MatchedCriterion?.PopulationStandardDeviationMaxValue},") +
            $"{MatchedCriterion?.Metadata?.Rating},{MatchedCriterion?.Metadata?.Comment}";

        public void Dispose() {
            // ResultImage, RawImage and BlendedTemplateImage are each disposed through
            // Dispose(true), and null entries are skipped.
            ResultImage?.Dispose(true);
            RawImage?.Dispose(true);
            BlendedTemplateImage?.Dispose(true);
        }
    }
}
