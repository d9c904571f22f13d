/*
 * Reply type of ResizeRectangleRequest, holding the resized image.
 */
namespace Teldalia.TrafficLane.Checker.Model {
    public class ResizeRectangleResponse {
        public TrafficLaneImage ResizedImage { get; set; }
    }
}
