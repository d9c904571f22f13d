/*
 * Draws square template images for line positions and colors: each is a black square holding a
 * filled hexagon whose two opposite corners are cut off by right triangles. The two cut edges are
 * returned as base line segments. Run wraps a lazy sequence with one TemplateInformation per
 * option, carrying the image, a name built from position and color, and the lines. GetPoints and
 * GetLines share the same corner coordinates, so the base lines lie on the hexagon's diagonal
 * edges only while both are changed together.
 */
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.Model.Enum;
using OpenCvSharp;
using System;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Preparation
{
    public class GenerateTemplateImageManager : IGenerateTemplateImageManager
    {
        #region Field

        private const string TemplateSuffix = "Template";

        #endregion

        #region Method

        /// <summary>
        /// Informations is an unevaluated iterator: nothing is drawn until it is enumerated, an
        /// unsupported position throws only then, and each new enumeration draws fresh Mat images.
        /// </summary>
        public GenerateTemplateImageResponse Run(GenerateTemplateImageRequest request)
        {
            return new GenerateTemplateImageResponse()
            {
                Informations = this.GenerateTemplateInformations(request),
            };
        }

        private IEnumerable<TemplateInformation> GenerateTemplateInformations(GenerateTemplateImageRequest request)
        {
            var squareSideLength = request.SquareSideLength;
            // Triangle legs scale with the square; for example, side 100 and ratio 0.25 give legs
            // of 25 pixels.
            var triangleSideLength = squareSideLength * request.TriangleSideLengthRatio;
            foreach (var option in request.Options)
            {
                var position = option.Position;
                var color = option.Color;
                // For example, Left with White gives "Left.White.Template.jpg".
                var fileName = $"{position}.{color}.{TemplateSuffix}.jpg";
                // Starts fully black with three 8-bit channels; the corners left outside the
                // polygon stay black.
                var image = new Mat(new OpenCvSharp.Size(squareSideLength, squareSideLength), MatType.CV_8UC3, Scalar.Black);
                // GetScalar gets Scalar.White as its fallback, so a color other than White or
                // Orange is filled white and its throw is not reached from here.
                image.FillConvexPoly(this.GetPoints(position, image.Width, image.Height, triangleSideLength), this.GetScalar(color, Scalar.White));

                yield return new TemplateInformation()
                {
                    Image = image,
                    FileName = fileName,
                    BaseLines = this.GetLines(position, image.Width, image.Height, triangleSideLength),
                };
            }
        }

        /// <summary>
        /// Returns the hypotenuses of the two cut-off corner triangles: top-left and bottom-right
        /// for Left, top-right and bottom-left for Right; any other position throws.
        /// </summary>
        private IEnumerable<LineSegmentPoint> GetLines(LinePosition position, int width, int height, double triangleSideLength)
        {
            switch (position)
            {
                case LinePosition.Left:
                    return new LineSegmentPoint[]
                    {
                        new LineSegmentPoint(new OpenCvSharp.Point(triangleSideLength, 0), new OpenCvSharp.Point(0, triangleSideLength)),
                        new LineSegmentPoint(new OpenCvSharp.Point(width, height - triangleSideLength), new OpenCvSharp.Point(width - triangleSideLength, height)),
                    };
                case LinePosition.Right:
                    return new LineSegmentPoint[]{
                        new LineSegmentPoint(new OpenCvSharp.Point(width - triangleSideLength, 0), new OpenCvSharp.Point(width, triangleSideLength)),
                        new LineSegmentPoint(new OpenCvSharp.Point(0, height - triangleSideLength), new OpenCvSharp.Point(triangleSideLength, height)),
                    };
                default:
                    throw new ArgumentOutOfRangeException($"LinePosition: {position}");
            }
        }
        /// <summary>
        /// Lists the hexagon's six vertices in order around the square; for Left with side 100 and
        /// legs 25 they are (25,0), (100,0), (100,75), (75,100), (0,100) and (0,25), leaving the
        /// corners at (0,0) and (100,100) black.
        /// </summary>
        private IEnumerable<OpenCvSharp.Point> GetPoints(LinePosition position, int width, int height, double triangleSideLength)
        {
            switch (position)
            {
                case LinePosition.Left:
                    return new OpenCvSharp.Point[]
                    {
                        new OpenCvSharp.Point(triangleSideLength, 0),
                        new OpenCvSharp.Point(width, 0),
                        new OpenCvSharp.Point(width, height - triangleSideLength),
                        new OpenCvSharp.Point(width - triangleSideLength, height),
                        new OpenCvSharp.Point(0, height),
                        new OpenCvSharp.Point(0, triangleSideLength),
                    };
                case LinePosition.Right:
                    return new OpenCvSharp.Point[]{
                        new OpenCvSharp.Point(0, height - triangleSideLength),
                        new OpenCvSharp.Point(0, 0),
                        new OpenCvSharp.Point(width - triangleSideLength, 0),
                        new OpenCvSharp.Point(width, triangleSideLength),
                        new OpenCvSharp.Point(width, height),
                        new OpenCvSharp.Point(triangleSideLength, height),
                    };
                default:
                    throw new ArgumentOutOfRangeException($"LinePosition: {position}");
            }
        }

        /// <summary>
        /// Maps White and Orange to OpenCV colors; any other value, null included, returns
        /// defaultScalar, and the method throws only when that is null too.
        /// </summary>
        private Scalar GetScalar(LineColor? color = null, Scalar? defaultScalar = null)
        {
            switch (color)
            {
                case LineColor.White:
                    return OpenCvSharp.Scalar.White;
                case LineColor.Orange:
                    return OpenCvSharp.Scalar.Orange;
            }
            if (defaultScalar != null)
                return defaultScalar.Value;

            throw new ArgumentOutOfRangeException($"LineColor: {color}, Scalar: {defaultScalar}");
        }
        #endregion
    }
}
