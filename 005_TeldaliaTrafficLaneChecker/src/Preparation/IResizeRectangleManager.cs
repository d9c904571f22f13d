using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Preparation
{
    public interface IResizeRectangleManager
    {
        /// <summary>
        /// Resolved to ResizeRectangleManager by name convention.
        /// </summary>
        ResizeRectangleResponse Run(ResizeRectangleRequest request);
    }
}
