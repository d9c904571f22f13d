/*
 * Describes one line position by an upper and a lower segment plus four integer OpenCvSharp corner
 * points named by compass direction.
 */
using OpenCvSharp;

namespace Teldalia.TrafficLane.Checker.Model {
    public class LineInformation {
        public Enum.LinePosition Position { get; set; }

        public LineSegmentPoint UpperLine { get; set; }

        public LineSegmentPoint LowerLine { get; set; }

        public Point NorthWest { get; set; }

        public Point NorthEast { get; set; }

        public Point SouthWest { get; set; }

        public Point SouthEast { get; set; }
    }
}
