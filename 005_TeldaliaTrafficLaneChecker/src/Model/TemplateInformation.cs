/*
 * Bundles a template image as an OpenCV Mat with its file name and its base line segments.
 */
using OpenCvSharp;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model {
    public class TemplateInformation {
        public Mat Image { get; set; }

        public string FileName { get; set; }

        public IEnumerable<LineSegmentPoint> BaseLines { get; set; }
    }
}
