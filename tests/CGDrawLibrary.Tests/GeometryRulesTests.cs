using System;
using System.Collections.Generic;
using CGDrawLibrary;
using CGDrawLibrary.Optic;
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

        static HashSet<(int, int)> Scan(params PointD3D[] corners) => Scan(new BasePolyDataForScan(corners, true));

        static HashSet<(int, int)> Scan(BasePolyDataForScan data)
        {
            var px = new HashSet<(int, int)>();
            int row = 0;
            var scanner = new BasePolyScanner { ScanData = data };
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

        [Fact]
        public void ValuePolyData_BandsLikeThePlainOverload_AndKeepsEdgeValuesWhenClipped()
        {
            PointD3D P(double x, double y, double z = 0) => new PointD3D(x, y, z);
            // A U shape: four crossings per row in its lower part, with a gap between x 10 and 20.
            var data = new BasePolyDataForScan(new[] { P(0, 0), P(10, 0), P(10, 20), P(20, 20), P(20, 0), P(30, 0), P(30, 30), P(0, 30) }, null, null, null, true);
            var u = Scan(data);
            Assert.Contains((5, 10), u);
            Assert.Contains((25, 10), u);
            Assert.Contains((15, 25), u);
            Assert.DoesNotContain((15, 10), u);

            // The same object set to a rectangle holds that rectangle only.
            data.SetLineFunctions(new[] { P(40, 10), P(60, 10), P(60, 25), P(40, 25) }, null, null, null, true);
            var rect = Scan(data);
            Assert.Contains((50, 15), rect);
            Assert.All(rect, p => Assert.InRange(p.Item1, 40, 60));

            // A flat polygon has no area.
            Assert.Equal(0, new BasePolyDataForScan(new[] { P(0, 5), P(10, 5), P(20, 5) }, null, null, null, true).PolySet_Count);

            // Depth runs from 0 at x 0 to 100 at x 100; clipped at x 50 the span starts at depth 50.
            var scanner = new ValuePolyScanner(new BasePolyDataForScan(new[] { P(0, 0, 0), P(100, 0, 100), P(100, 20, 100), P(0, 20, 0) }, null, null, null, true));
            var z0 = new List<double>();
            scanner.ChangeX = (x0, x1, v0, v1) => z0.Add(v0.Z);
            scanner.Scan(50, 100, 0, 20);
            Assert.NotEmpty(z0);
            Assert.All(z0, z => Assert.Equal(50, z, 3));
        }

        [Fact]
        public void Optic_LeftwardSearchesReachTheFirstExtreme_AndBlackHasNoSaturation()
        {
            ExtremeInfo E(bool max, int count) => new ExtremeInfo { IsMax = max, IsMin = !max, Count = count, SumCount = count };
            var info = new StatisticsInfo();
            info.Extremes.AddRange(new[] { E(true, 50), E(false, 2), E(true, 30), E(false, 5), E(true, 40) });
            Assert.Equal(0, info.GetMaxExtremeIndex_Next(1, true));
            Assert.Equal(0, info.GetMaxExtremeIndex_Next(1, 0.0, true));
            Assert.Equal(0, info.GetMaxExtremeIndex_NextMaxCount(1, true));
            // The minimum right after the start maximum is the lowest between 0 and 4.
            Assert.Equal(1, info.GetMinExtremeIndex_MinCountBetween(0, 4));

            info.Extremes.Insert(0, E(false, 1));
            Assert.Equal(0, info.GetMinExtremeIndex_Next(1, true));

            // Black and near-black have no saturation.
            var c = new ColorCoordInfo();
            c.SetColorPosition(0, 0, 0);
            Assert.Equal(0, c.Saturation);
            c.SetColorPosition(1, 0, 0);
            Assert.Equal(0, c.Saturation);
        }

        [Fact]
        public void PointsToDrawLineWidth_SharpTurnsTheSameWay()
        {
            // Fifty points of a star polyline: every joint turns by 170 degrees to the same side.
            foreach (int turn in new[] { 170, -170 })
            {
                var pts = new PointD[50];
                for (int i = 0; i < pts.Length; i++)
                    pts[i] = new PointD(100 + 80 * Math.Cos(i * turn * Math.PI / 180), 100 + 80 * Math.Sin(i * turn * Math.PI / 180));
                Assert.True(Geometry.GetPointsToDrawLineWidth(pts, 4, out PointD[] res));
                Assert.True(res.Length >= 2 * (pts.Length - 1));
            }
        }
    }
}
