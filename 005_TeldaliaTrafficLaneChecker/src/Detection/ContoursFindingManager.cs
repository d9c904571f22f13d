/*
 * Finds the largest external white region in a binary image, draws its outline alone on a black
 * image, and derives four corner points of it for a left or right lane position. Run searches a
 * clone, keeps the contour with the greatest area, and hands a copy of its points to
 * GetContourVertex. That method picks each corner from the points lying on, or within 5 px of, one
 * image edge, and removes each picked point so the corners stay distinct. It then snaps any
 * coordinate within 5 px of an edge onto that edge.
 */
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.Model.Enum;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public class ContoursFindingManager : IContoursFindingManager
    {
        public ContoursFindingResponse Run(ContoursFindingRequest request)
        {
            // Contour search runs on a clone, so the request's BinaryImage is left as it was.
            using (var img = request.BinaryImage.Clone())
            {
                // First throws InvalidOperationException when the image has no white region at
                // all.
                var contourPoints = img.FindContoursAsArray(RetrievalModes.External, ContourApproximationModes.ApproxTC89L1)                    // 輪郭の検出
                                       .OrderByDescending(x => Cv2.ContourArea(x))                                                    // 輪郭面積の降順に並び替え
                                       .First()                                                                                       // 最も面積の大きい白色物体の輪郭を取得
                                       .ToList();                                                                                     // 先頭輪郭データをリストに変換

                // contoursMat is not disposed here. It is handed to the caller through the
                // response.
                var contoursMat = new Mat(img.Size(), img.Type(), Scalar.Black);                                            // 輪郭を表示する行列
                contoursMat.DrawContours(new[] { contourPoints }, -1, Scalar.White, 1, LineTypes.Link8);                    // 輪郭の描画

                return new ContoursFindingResponse
                {
                    ContoursDrawnImage = contoursMat,
                    Contour = contourPoints,
                    Vertex = this.GetContourVertex(contourPoints.ToList(), contoursMat.Width, contoursMat.Height, request.Option.Position),
                };
            }
        }

        private ContourVertex GetContourVertex(IList<OpenCvSharp.Point> contour, int width, int height, LinePosition position)
        {
            var contourVertex = new ContourVertex();
            // Left and Right use different edge and ordering rules for each corner. Any other
            // LinePosition throws.
            switch (position)
            {
                case LinePosition.Left:
                    // For Left, NorthWest is the leftmost point among those on the topmost row or
                    // within 5 px of the top edge.
                    contourVertex.NorthWest = contour
                        .Where(x => x.Y == contour.Min(y => y.Y) || x.Y < 5)
                        .OrderBy(x => x.X)
                        .First();
                    // Each chosen point is removed so that later corners cannot pick the same
                    // point; the caller passes a copy, so its contour keeps them.
                    contour.Remove(contourVertex.NorthWest);

                    // NorthEast is the lowest point (largest Y) on the rightmost column or near
                    // the right edge. Max is taken over the points left after NorthWest was
                    // removed.
                    contourVertex.NorthEast = contour
                        .Where(x => x.X == contour.Max(y => y.X) || x.X > width - 5)
                        .OrderByDescending(x => x.Y)
                        .First();
                    contour.Remove(contourVertex.NorthEast);

                    // SouthWest is the highest point (smallest Y) on the leftmost column or near
                    // the left edge.
                    contourVertex.SouthWest = contour
                        .Where(x => x.X == contour.Min(y => y.X) || x.X < 5)
                        .OrderBy(x => x.Y)
                        .First();
                    contour.Remove(contourVertex.SouthWest);

                    // SouthEast is the rightmost point on the bottom row or near the bottom edge.
                    // It is not removed because nothing is picked after it.
                    contourVertex.SouthEast = contour
                        .Where(x => x.Y == contour.Max(y => y.Y) || x.Y > height - 5)
                        .OrderByDescending(x => x.X)
                        .First();
                    break;

                case LinePosition.Right:
                    // Right mirrors this. NorthWest is the lowest point on the leftmost column or
                    // near the left edge.
                    contourVertex.NorthWest = contour
                        .Where(x => x.X == contour.Min(y => y.X) || x.X < 5)
                        .OrderByDescending(x => x.Y)
                        .First();
                    contour.Remove(contourVertex.NorthWest);

                    // NorthEast is the rightmost point on the top row or near the top edge.
                    contourVertex.NorthEast = contour
                        .Where(x => x.Y == contour.Min(y => y.Y) || x.Y < 5)
                        .OrderByDescending(x => x.X)
                        .First();
                    contour.Remove(contourVertex.NorthEast);

                    // SouthWest is the leftmost point on the bottom row or near the bottom edge.
                    contourVertex.SouthWest = contour
                        .Where(x => x.Y == contour.Max(y => y.Y) || x.Y > height - 5)
                        .OrderBy(x => x.X)
                        .First();
                    contour.Remove(contourVertex.SouthWest);

                    // SouthEast is the highest point on the rightmost column or near the right
                    // edge.
                    contourVertex.SouthEast = contour
                        .Where(x => x.X == contour.Max(y => y.X) || x.X > width - 5)
                        .OrderBy(x => x.Y)
                        .First();
                    break;

                default:
                    throw new ArgumentOutOfRangeException("position", $"Position: {position}");
            }

            // 画像の四辺周辺の頂点を画像の四隅に揃えるためにPointの値を改変
            if (contourVertex.NorthWest.X < 5)
            {
                // A coordinate below 5 becomes 0. For example, X = 3 snaps onto the left edge.
                contourVertex.NorthWest.X = 0;
            }
            else if (contourVertex.NorthWest.X > width - 5)
            {
                // A coordinate beyond width - 5 becomes width itself, not width - 1. With width
                // 640, X = 637 becomes 640.
                contourVertex.NorthWest.X = width;
            }

            if (contourVertex.NorthWest.Y < 5)
            {
                contourVertex.NorthWest.Y = 0;
            }
            else if (contourVertex.NorthWest.Y > height - 5)
            {
                contourVertex.NorthWest.Y = height;
            }

            if (contourVertex.NorthEast.X < 5)
            {
                contourVertex.NorthEast.X = 0;
            }
            else if (contourVertex.NorthEast.X > width - 5)
            {
                contourVertex.NorthEast.X = width;
            }

            if (contourVertex.NorthEast.Y < 5)
            {
                contourVertex.NorthEast.Y = 0;
            }
            else if (contourVertex.NorthEast.Y > height - 5)
            {
                contourVertex.NorthEast.Y = height;
            }

            if (contourVertex.SouthWest.X < 5)
            {
                contourVertex.SouthWest.X = 0;
            }
            else if (contourVertex.SouthWest.X > width - 5)
            {
                contourVertex.SouthWest.X = width;
            }

            if (contourVertex.SouthWest.Y < 5)
            {
                contourVertex.SouthWest.Y = 0;
            }
            else if (contourVertex.SouthWest.Y > height - 5)
            {
                contourVertex.SouthWest.Y = height;
            }

            if (contourVertex.SouthEast.X < 5)
            {
                contourVertex.SouthEast.X = 0;
            }
            else if (contourVertex.SouthEast.X > width - 5)
            {
                contourVertex.SouthEast.X = width;
            }

            if (contourVertex.SouthEast.Y < 5)
            {
                contourVertex.SouthEast.Y = 0;
            }
            else if (contourVertex.SouthEast.Y > height - 5)
            {
                contourVertex.SouthEast.Y = height;
            }

            // The same 5 px snapping is applied to all eight coordinates, so a corner that lies
            // near two edges lands exactly on the image corner.
            return contourVertex;
        }
    }
}
