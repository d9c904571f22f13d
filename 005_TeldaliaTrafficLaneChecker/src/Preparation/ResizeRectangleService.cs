/*
 * Forwards a resize request to the injected manager and returns its response; the resize itself
 * waits until the returned image's factory is invoked.
 */
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Preparation
{
    public class ResizeRectangleService
    {
        private readonly IResizeRectangleManager resizeRectangleManager;

        public ResizeRectangleService(IResizeRectangleManager resizeRectangleManager)
        {
            this.resizeRectangleManager = resizeRectangleManager;
        }

        public ResizeRectangleResponse Get(ResizeRectangleRequest request)
        {
            return this.resizeRectangleManager.Run(request);
        }
    }
}
