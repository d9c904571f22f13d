/*
 * Forwards each contour detection request unchanged to the injected IContoursFindingManager and
 * returns its response, adding no checks of its own.
 */
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public class ContoursFindingService
    {
        private readonly IContoursFindingManager contoursFindingManager;

        public ContoursFindingService(IContoursFindingManager contoursFindingManager)
        {
            this.contoursFindingManager = contoursFindingManager;
        }

        /// <summary>
        /// 輪郭検出
        /// </summary>
        public ContoursFindingResponse Get(ContoursFindingRequest request)
        {
            return this.contoursFindingManager.Run(request);
        }
    }
}
