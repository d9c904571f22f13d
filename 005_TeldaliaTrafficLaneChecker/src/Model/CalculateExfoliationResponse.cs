/*
 * Returned for a CalculateExfoliationRequest: a rate, an image, a sequence of points and one
 * matched criterion.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;
using OpenCvSharp;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model
{
    public class CalculateExfoliationResponse
    {
        public double Rate { get; set; }
        public TrafficLaneImage PointedImage { get; set; }
        public IEnumerable<CompatiblePoint> Points { get; set; }
        public CalculateExfoliationCriterion MatchedCriterion { get; set; }
    }
}
