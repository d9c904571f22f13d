/*
 * Defines the template matching contract that TemplateMatchingService forwards requests to.
 */
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public interface ITemplateMatchingManager
    {
        TemplateMatchingResponse Run(TemplateMatchingRequest request);
    }
}
