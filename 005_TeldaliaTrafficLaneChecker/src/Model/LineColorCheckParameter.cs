/*
 * Pairs a line colour with lower and upper bounds for each HSV channel: hue, saturation and value.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;

namespace Teldalia.TrafficLane.Checker.Model {
    public class LineColorCheckParameter {
        public LineColor Color { get; set; }

        public int HueLower { get; set; }

        public int HueUpper { get; set; }

        public int SaturationLower { get; set; }

        public int SaturationUpper { get; set; }

        public int ValueLower { get; set; }

        public int ValueUpper { get; set; }
    }
}
