/*
 * Copies the matched rectangle out of the original image and returns a TrafficLaneImage whose
 * factory scales that copy to the requested size with linear interpolation. The Mat made from the
 * rectangle shares the source's pixels; Clone gives the crop its own buffer.
 */
using Teldalia.TrafficLane.Checker.Model;
using OpenCvSharp;
using System.Drawing;

namespace Teldalia.TrafficLane.Checker.Preparation
{
    public class ResizeRectangleManager : IResizeRectangleManager
    {
        public ResizeRectangleResponse Run(ResizeRectangleRequest request)
        {
            // The clone is kept, not disposed, because the resize closure reads it later.
            var clonedMatchedPart = new Mat(request.OriginalImage.Source, request.MatchedRectangle).Clone();
            return new ResizeRectangleResponse()
            {
                ResizedImage = new TrafficLaneImage(() =>
                {
                    return clonedMatchedPart.Resize(request.Size, 0, 0, InterpolationFlags.Linear);
                })
            };
        }
    }
}
