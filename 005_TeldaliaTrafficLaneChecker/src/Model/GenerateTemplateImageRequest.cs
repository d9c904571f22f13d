/*
 * Request for template images whose defaults are a square side of 100, a triangle side ratio of
 * 0.8 and one white left line option.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model {
    public class GenerateTemplateImageRequest : IReturn<GenerateTemplateImageResponse> {
        public int SquareSideLength { get; set; } = 100;

        public double TriangleSideLengthRatio { get; set; } = 0.8;

        /// <summary>
        /// Each new request gets its own array, so a caller who sets nothing still sends one
        /// option.
        /// </summary>
        public IEnumerable<LineOption> Options { get; set; } = new LineOption[] {
            new LineOption {Position = LinePosition.Left, Color = LineColor.White}
        };
    }
}
