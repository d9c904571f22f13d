/*
 * Forwards each line-color check request unchanged to the injected ILineColorCheckManager and
 * returns its response without further processing.
 */
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public class LineColorCheckService
    {
        private readonly ILineColorCheckManager lineColorCheckManager;

        public LineColorCheckService(ILineColorCheckManager lineColorCheckManager)
        {
            this.lineColorCheckManager = lineColorCheckManager;
        }

        public LineColorCheckResponse Get(LineColorCheckRequest request)
        {
            return this.lineColorCheckManager.Run(request);
        }
    }
}
