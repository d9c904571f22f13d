/*
 * Reply type of GenerateTemplateImageRequest, holding a sequence of TemplateInformation.
 */
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model {
    public class GenerateTemplateImageResponse {
        public IEnumerable<TemplateInformation> Informations { get; set; }
    }
}
