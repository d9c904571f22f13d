/*
 * Answers a CalculateExfoliationRequest by passing it unchanged to the injected manager's Run.
 * ServiceContext finds this class by its Service suffix, calls Get for a Get request and supplies
 * the manager to the constructor.
 */
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;
using System.ComponentModel.Composition;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public class CalculateExfoliationService
    {
        private readonly ICalculateExfoliationManager calculateExfoliationManager;

        public CalculateExfoliationService(ICalculateExfoliationManager calculateExfoliationManager)
        {
            this.calculateExfoliationManager = calculateExfoliationManager;
        }

        public CalculateExfoliationResponse Get(CalculateExfoliationRequest request)
        {
            return calculateExfoliationManager.Run(request);
        }
    }
}
