/*
 * Carries an original image, a matched rectangle and a target OpenCV size; its reply type is
 * ResizeRectangleResponse.
 */
using OpenCvSharp;

namespace Teldalia.TrafficLane.Checker.Model {
    public class ResizeRectangleRequest : IReturn<ResizeRectangleResponse> {
        public TrafficLaneImage OriginalImage { get; set; }

        public Rect MatchedRectangle { get; set; }

        public Size Size { get; set; }
    }
}
