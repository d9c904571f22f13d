/*
 * Carries a search image, an optional mask, a template, a target rectangle and the criteria used
 * to judge a match, with OpenCV's normalised correlation coefficient as the default method.
 */
using OpenCvSharp;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model {
    public class TemplateMatchingRequest : IReturn<TemplateMatchingResponse> {
        public TrafficLaneImage SearchImage { get; set; }

        public Mat MaskImage { get; set; }

        public TrafficLaneImage TemplateImage { get; set; }

        public Rect TargetRectangle { get; set; }

        public System.Collections.Generic.IEnumerable<TemplateMatchingCriterion> Criteria { get; set; }

        /// <summary>
        /// With CCoeffNormed, scores fall between -1 and 1 and higher means a closer match.
        /// </summary>
        public TemplateMatchModes Method { get; set; } = TemplateMatchModes.CCoeffNormed;
    }
}
