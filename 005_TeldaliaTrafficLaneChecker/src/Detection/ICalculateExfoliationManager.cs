/*
 * Defines the exfoliation calculation contract: Run answers a request, and GetCompatiblePoints
 * turns line segments plus a width and height into compatible points. LineColorCheckManager
 * receives it through its constructor.
 */
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;
using OpenCvSharp;
using System.Collections.Generic;

using CompatiblePoints = System.Collections.Generic.List<Teldalia.TrafficLane.Checker.Model.CompatiblePoint>;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public interface ICalculateExfoliationManager
    {
        CalculateExfoliationResponse Run(CalculateExfoliationRequest request);
        IEnumerable<CompatiblePoint> GetCompatiblePoints(IEnumerable<LineSegmentPoint> lines, int width, int height);
    }
}
