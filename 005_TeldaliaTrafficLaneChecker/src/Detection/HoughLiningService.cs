/*
 * Passes a HoughLiningRequest unchanged to the injected manager. ServiceContext supplies that
 * manager through the constructor and reaches Get by name when the request is sent with Get.
 */
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;
using System.ComponentModel.Composition;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public class HoughLiningService
    {
        private readonly IHoughLiningManager houghLiningManager;

        public HoughLiningService(IHoughLiningManager houghLiningManager)
        {
            this.houghLiningManager = houghLiningManager;
        }

        public HoughLiningResponse Get(HoughLiningRequest request)
        {
            return houghLiningManager.Run(request);
        }
    }
}
