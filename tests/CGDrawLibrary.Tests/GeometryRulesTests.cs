using System;
using System.Collections.Generic;
using CGDrawLibrary;
using CGDrawLibrary.Scan;
using Xunit;

namespace CGDrawLibrary.Tests
{
    /// <summary>
    /// Rules the marking polygon and the wear rate rest on: line crossings with the frame, the
    /// band points around the marking, and the polygon scan that counts its pixels.
    /// </summary>
    public class GeometryRulesTests
    {
        static void AssertPoint(double x, double y, PointD p)
        {
            Assert.Equal(x, p.X, 6);
            Assert.Equal(y, p.Y, 6);
        }

        [Fact]
        public void IntersectionOfLineFunctions_CoversEveryPairOfLineKinds()
        {
            var flat = new LineD(new PointD(0, 0), new PointD(10, 5), 1.0);        // y = 0.5x
            var steep = new LineD(new PointD(2, -10), new PointD(4, 10), 1.0);     // x = 0.1y + 3
            var steep2 = new LineD(new PointD(0, 0), new PointD(-2, 10), 1.0);     // x = -0.2y
            var vertical = new LineD(new PointD(7, 0), new PointD(7, 100), 1.0);
            var horizontal = new LineD(new PointD(0, 3), new PointD(100, 3), 1.0);
            var flat2 = new LineD(new PointD(0, 2), new PointD(10, 7), 1.0);       // parallel to flat

            Assert.True(Geometry.GetIntersectionOfLineFunctions(flat, steep, out var p));
            AssertPoint(30 / 9.5, 15 / 9.5, p);
            Assert.True(Geometry.GetIntersectionOfLineFunctions(steep, flat, out p));
            AssertPoint(30 / 9.5, 15 / 9.5, p);
            Assert.True(Geometry.GetIntersectionOfLineFunctions(steep, steep2, out p));
            AssertPoint(2, -10, p);
            Assert.True(Geometry.GetIntersectionOfLineFunctions(flat, vertical, out p));
            AssertPoint(7, 3.5, p);
            Assert.True(Geometry.GetIntersectionOfLineFunctions(vertical, horizontal, out p));
            AssertPoint(7, 3, p);
            Assert.False(Geometry.GetIntersectionOfLineFunctions(flat, flat2, out _));

            // The frame sides only accept crossings within their own extent.
            Assert.True(horizontal.IsOnLine(new PointD(40, 3)));
            Assert.False(horizontal.IsOnLine(new PointD(140, 3)));
            Assert.False(horizontal.IsOnLine(new PointD(40, 3.5)));
        }

        [Fact]
        public void ExtendedAndCentrePoints_PlaceTheRoadBandsOutsideTheMarking()
        {
            AssertPoint(6, 8, Geometry.GetExtendedPoint(new PointD(0, 0), new PointD(3, 4), 1, 5));
            AssertPoint(12, 16, Geometry.GetExtendedPoint(new PointD(0, 0), new PointD(3, 4), 4, 0));
            AssertPoint(5, 2, Geometry.GetCenterP(new[] { new PointD(0, 0), new PointD(10, 0), new PointD(10, 4), new PointD(0, 4) }));
        }

        static HashSet<(int, int)> Scan(params PointD3D[] corners)
        {
            var px = new HashSet<(int, int)>();
            int row = 0;
            var scanner = new BasePolyScanner { ScanData = new BasePolyDataForScan(corners, true) };
            scanner.ChangeY = y => row = y;
            scanner.ChangeX = (x0, x1, v0, v1) => { for (int x = x0; x <= x1; x++) px.Add((x, row)); };
            scanner.Scan(0, 99, 0, 99);
            return px;
        }

        [Fact]
        public void PolyScanner_CoversThePolygonArea()
        {
            var rect = Scan(new PointD3D(10, 10, 0), new PointD3D(40, 10, 0), new PointD3D(40, 30, 0), new PointD3D(10, 30, 0));
            for (int y = 10; y < 30; y++)
                for (int x = 10; x <= 40; x++)
                    Assert.Contains((x, y), rect);
            Assert.DoesNotContain((9, 20), rect);
            Assert.DoesNotContain((41, 20), rect);

            // A slanted parallelogram and a triangle, both of area 1600.
            var para = Scan(new PointD3D(20, 0, 0), new PointD3D(60, 0, 0), new PointD3D(40, 40, 0), new PointD3D(0, 40, 0));
            var tri = Scan(new PointD3D(50, 0, 0), new PointD3D(90, 40, 0), new PointD3D(10, 40, 0));
            Assert.InRange(para.Count, 1520, 1680);
            Assert.InRange(tri.Count, 1520, 1680);
            Assert.Contains((30, 20), para);
            Assert.DoesNotContain((5, 5), para);
            Assert.DoesNotContain((20, 5), tri);
        }
    }
}
