/*
 * Defines the contract that HoughLiningService forwards its requests to through Run.
 */
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public interface IHoughLiningManager
    {
        HoughLiningResponse Run(HoughLiningRequest request);
    }
}
