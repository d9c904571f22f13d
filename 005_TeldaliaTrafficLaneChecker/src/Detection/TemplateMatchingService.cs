/*
 * Answers a TemplateMatchingRequest sent through ServiceContext with Get by forwarding it to the
 * injected manager, which ServiceContext resolves from the ITemplateMatchingManager constructor
 * parameter.
 */
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;
using System.ComponentModel.Composition;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public class TemplateMatchingService
    {
        private readonly ITemplateMatchingManager templateMatchingManager;

        public TemplateMatchingService(ITemplateMatchingManager templateMatchingManager)
        {
            this.templateMatchingManager = templateMatchingManager;
        }

        public TemplateMatchingResponse Get(TemplateMatchingRequest request)
        {
            return templateMatchingManager.Run(request);
        }
    }
}
