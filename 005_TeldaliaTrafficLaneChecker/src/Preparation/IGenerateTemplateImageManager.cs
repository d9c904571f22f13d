using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Preparation
{
    public interface IGenerateTemplateImageManager
    {
        /// <summary>
        /// Resolved to GenerateTemplateImageManager by name convention.
        /// </summary>
        GenerateTemplateImageResponse Run(GenerateTemplateImageRequest request);
    }
}
