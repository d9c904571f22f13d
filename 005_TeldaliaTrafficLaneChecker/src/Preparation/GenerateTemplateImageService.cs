/*
 * Passes a template request straight to the injected manager and returns its response unchanged,
 * so the manager's lazy image sequence still runs only when the caller enumerates it.
 */
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Preparation
{
    public class GenerateTemplateImageService
    {
        private readonly IGenerateTemplateImageManager generateTemplateImageManager;

        public GenerateTemplateImageService(IGenerateTemplateImageManager generateTemplateImageManager)
        {
            this.generateTemplateImageManager = generateTemplateImageManager;
        }

        public GenerateTemplateImageResponse Get(GenerateTemplateImageRequest request)
        {
            return this.generateTemplateImageManager.Run(request);
        }
    }
}
