/*
 * Request and response shapes for finding contours in an OpenCvSharp Mat. The request takes a
 * binary image and a LineOption, and the response returns an image with the contours drawn, one
 * contour as points, and four corner points.
 */
using OpenCvSharp;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model
{
    public class ContoursFindingRequest : IReturn<ContoursFindingResponse>
    {
        public Mat BinaryImage { get; set; }

        public LineOption Option { get; set; }
    }

    public class ContoursFindingResponse
    {

        public Mat ContoursDrawnImage { get; set; }

        public IEnumerable<Point> Contour { get; set; }

        public ContourVertex Vertex { get; set; }
    }

    public class ContourVertex
    {
        // 北西
        public Point NorthWest;

        // 北東
        public Point NorthEast;

        // 南西
        public Point SouthWest;

        // 南東
        public Point SouthEast;
    }
}
