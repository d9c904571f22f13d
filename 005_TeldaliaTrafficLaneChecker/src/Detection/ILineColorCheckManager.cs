/*
 * Defines the line color check contract; LineColorCheckManager implements it and returns a
 * coverage rate.
 */
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public interface ILineColorCheckManager
    {
        LineColorCheckResponse Run(LineColorCheckRequest request);
    }
}
