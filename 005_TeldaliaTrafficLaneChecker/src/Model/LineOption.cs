/*
 * Pairs a line position with a line colour.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;

namespace Teldalia.TrafficLane.Checker.Model {
    public class LineOption {
        public LinePosition Position { get; set; }

        public LineColor Color { get; set; }
    }
}
