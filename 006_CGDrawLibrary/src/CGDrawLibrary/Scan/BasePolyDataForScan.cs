/*
 * Splits a closed polygon into horizontal bands for scanline filling. SetLineFunctions turns the
 * points into edges and collects the distinct vertex X and Y values, adding edge-crossing points
 * when isInter is set. It sorts those values and keeps the non-horizontal edges in Lines. A pass
 * over the X values marks each edge's top and bottom as Terminal or WayPoint, and a pass over
 * consecutive Y values sorts the edges crossing each band by X and pairs them into spans stored in
 * PolySet. The five-argument overload also attaches per-edge lines that map Y to depth, Housen,
 * color and texture values, and every buffer is an over-allocated array with a separate count of
 * live entries.
 */
using System;

namespace CGDrawLibrary.Scan {
    /// <summary>
    /// Holds the result of the last SetLineFunctions call; readers take bands from PolySet[0] up to
    /// PolySet_Count and spans from each band's Lines up to its Lines_Count.
    /// </summary>
    public class BasePolyDataForScan {
        public int listX_Count;
        public int listY_Count;
        /// <summary>
        /// Distinct vertex X and Y coordinates, plus crossing points when intersection is on. They
        /// are sorted ascending in place, and only the first listX_Count and listY_Count entries
        /// are meaningful; the rest is leftover capacity.
        /// </summary>
        public double[] listX = new double[1];
        public double[] listY = new double[1];

        public int listLine_Count;
        /// <summary>
        /// One edge per input point. Entry i runs from the previous point to p[i], entry 0 closes
        /// the polygon from the last point, and ObjIndex is set to i.
        /// </summary>
        public LineD[] listLine = new LineD[1];

        public int listLX_Count;
        /// <summary>
        /// Scratch list for the band loop: the edges crossing the current band, sorted by
        /// XofCenterY. It holds references to objects in Lines, so setting XofCenterY through one
        /// updates the other.
        /// </summary>
        public PartLineForSacn[] listLX = new PartLineForSacn[1];

        public int listFZ_Count;
        /// <summary>
        /// Per-edge lines in the (Z, Y) plane, indexed like listLine. Only the five-argument
        /// overload fills them, and only when some Z is non-zero.
        /// </summary>
        public LineD[] listFZ = new LineD[1];

        public int listFHs_Count;
        /// <summary>
        /// Three per-edge lines against Y, one each for HX, HY and HZ, indexed like listLine. They
        /// are built only when hs has one entry per point.
        /// </summary>
        public LineD[] listFHsX = new LineD[1];
        public LineD[] listFHsY = new LineD[1];
        public LineD[] listFHsZ = new LineD[1];

        public int listFCr_Count;
        /// <summary>
        /// Per-edge lines for the R, G and B channels against Y, indexed like listLine. They are
        /// built only when c has one entry per point.
        /// </summary>
        public LineD[] listFCrR = new LineD[1];
        public LineD[] listFCrG = new LineD[1];
        public LineD[] listFCrB = new LineD[1];

        public int listFTx_Count;
        /// <summary>
        /// Per-edge lines for texture X and texture Y against Y, indexed like listLine. They are
        /// built only when tx has one entry per point.
        /// </summary>
        public LineD[] listFTxX = new LineD[1];
        public LineD[] listFTxY = new LineD[1];

        /// <summary>
        /// Growth step for every CheckBuffer: sizes are rounded up to a multiple of it, so it must
        /// be positive because it is a divisor. With 5, a request for 7 live entries gives length
        /// 10.
        /// </summary>
        public int DefaultCapacity = 5;

        public int Lines_Count;
        /// <summary>
        /// Non-horizontal edges only. Objects in this array are reused by later calls, so anything
        /// left from an earlier polygon must be reset before use, as Values is.
        /// </summary>
        public PartLineForSacn[] Lines = new PartLineForSacn[1];

        public int PolySet_Count;
        /// <summary>
        /// One entry per band between consecutive sorted Y values; PolySet_Count is the number of
        /// live bands.
        /// </summary>
        public PartPolyForScan[] PolySet = new PartPolyForScan[1];

        public BasePolyDataForScan() {}

        public BasePolyDataForScan(PointD3D[] p, bool isInter) {
            SetLineFunctions(p, isInter);
        }

        public BasePolyDataForScan(PointD3D[] p, Housen[] hs, System.Drawing.Color[] c, PointD[] tx, bool isInter) {
            SetLineFunctions(p, hs, c, tx, isInter);
        }

        ~BasePolyDataForScan() {
            Dispose();
        }

        public void Dispose() {
            Clear();
        }

        /// <summary>
        /// Only Lines_Count is reset: no buffer is released, and PolySet_Count and the other counts
        /// keep their values.
        /// </summary>
        public void Clear() {
            Lines_Count = 0;
        }

        /// <summary>
        /// Grows arr so that index count is valid and the length is at least DefaultCapacity,
        /// rounding up to whole blocks. With DefaultCapacity 5 and count 7, 7 / 5 + 1 = 2 blocks
        /// gives length 10. Array.Resize keeps existing values, and the new size is always larger
        /// than the old one, so the array never shrinks.
        /// </summary>
        protected void CheckBuffer(ref double[] arr, int count) {
            int blk;
            if (arr.Length <= count || (arr.Length < DefaultCapacity)) {
                blk = (count / DefaultCapacity + 1);
                Array.Resize(ref arr, blk * DefaultCapacity);
            }
        }
        /// <summary>
        /// Same growth rule, then fills every slot from count - 1 to the end with a new object.
        /// Callers increment their count first and write to index count - 1, so that slot always
        /// holds an object, including slot 0 of the initial one-element array, which holds null.
        /// count must be at least 1 because count - 1 is used as an index. When no resize is needed
        /// nothing is created, and the existing objects are handed back for reuse.
        /// </summary>
        protected void CheckBuffer(ref LineD[] arr, int count) {
            if (arr.Length <= count || (arr.Length < DefaultCapacity)) {
                int i, l;
                l = (count / DefaultCapacity + 1) * DefaultCapacity;
                Array.Resize(ref arr, l);
                for (i = count - 1; i < (l); i++) {
                    arr[i] = new LineD();
                }
            }
        }
        /// <summary>
        /// Same growth and fill rule as the LineD overload, for edge wrappers.
        /// </summary>
        protected void CheckBuffer(ref PartLineForSacn[] arr, int count) {
            if (arr.Length <= count || (arr.Length < DefaultCapacity)) {
                int i, l;
                l = (count / DefaultCapacity + 1) * DefaultCapacity;
                Array.Resize(ref arr, l);
                for (i = count - 1; i < (l); i++) {
                    arr[i] = new PartLineForSacn();
                }
            }
        }
        /// <summary>
        /// Same growth and fill rule as the LineD overload, for spans.
        /// </summary>
        protected void CheckBuffer(ref PartLinesForScan[]arr, int count) {
            if (arr.Length <= count || (arr.Length < DefaultCapacity)) {
                int i, l;
                l = (count / DefaultCapacity + 1) * DefaultCapacity;
                Array.Resize(ref arr, l);
                for (i = count - 1; i < (l); i++) {
                    arr[i] = new PartLinesForScan();
                }
            }
        }
        /// <summary>
        /// Same growth and fill rule as the LineD overload, for bands.
        /// </summary>
        protected void CheckBuffer(ref PartPolyForScan[] arr, int count) {
            if (arr.Length <= count || (arr.Length < DefaultCapacity)) {
                int i, l;
                l = (count / DefaultCapacity + 1) * DefaultCapacity;
                Array.Resize(ref arr, l);
                for (i = count - 1; i < (l); i++) {
                    arr[i] = new PartPolyForScan();
                }
            }
        }

        /// <summary>
        /// Flags for the per-vertex values the last five-argument call attached; the two-argument
        /// overload leaves it unchanged.
        /// </summary>
        protected ScanTargetValueMode _TargetValueMode;
        public ScanTargetValueMode TargetValueMode {
            get {
                return _TargetValueMode;
            }
        }

        /// <summary>
        /// The isInter value passed to the last SetLineFunctions call.
        /// </summary>
        protected bool _IsInterSected;
        public bool IsInterSected {
            get {
                return _IsInterSected;
            }
        }

        /// <summary>
        /// Orders edges by XofCenterY ascending, so within a band each span's left edge sorts
        /// first.
        /// </summary>
        protected class LineXComparer : System.Collections.Generic.IComparer<PartLineForSacn> {
            public int Compare(PartLineForSacn a, PartLineForSacn b) {
                if (a.XofCenterY < b.XofCenterY) {
                    return -1;
                } else if (a.XofCenterY == b.XofCenterY) {
                    return 0;
                }
                return 1;
            }
        }

        /// <summary>
        /// Rebuilds PolySet from the polygon p. The steps depend on each other in this order: edges
        /// and coordinate lists, optional crossings, sorting, the non-horizontal edge list, the X
        /// pass that sets each edge's modes, and the Y pass that reads those modes to build spans.
        /// With fewer than two non-horizontal edges, PolySet_Count stays 0.
        /// </summary>
        public virtual void SetLineFunctions(PointD3D[] p, bool isInter) {
            MaxMinD mmD;
            bool isInitMmD;
            double mmVal, cY, yMax, yMin;
            int lastIndex, xIndex;
            int src = 0, yIndex = 0;
            int srcA;

            PointD3D sp;

            LineXComparer comparer;

            PartLinesForScan span;

            PartPolyForScan poly;



            _IsInterSected = isInter;

            // Counts are reset before the early return, so an empty p leaves no bands from an
            // earlier call.
            Lines_Count = 0;
            PolySet_Count = 0;

            listX_Count = 0;
            listY_Count = 0;
            // Sizing both lists beyond p.Length lets the vertex loop write without further checks,
            // since it adds at most one value per point.
            CheckBuffer(ref listX, p.Length);
            CheckBuffer(ref listY, p.Length);
            if (p.Length < 1) {
                return;
            }

            // Starting from the last point makes edge 0 run from p[p.Length - 1] to p[0], which
            // closes the polygon.
            sp = p[p.Length - 1];

            listLine_Count = 0;
            src = 0;
            foreach (PointD3D pnt in p) {
                listLine_Count++;
                CheckBuffer(ref listLine, listLine_Count);
                listLine[src].SetLine((PointD)sp, (PointD)pnt);
                listLine[src].ObjIndex = src;
                // Duplicates are found with Array.IndexOf over the live part only, using exact
                // equality of doubles.
                if ((listX_Count < 1) || (Array.IndexOf(listX, pnt.X, 0, listX_Count) < 0)) {
                    listX[listX_Count] = pnt.X;
                    listX_Count++;
                }
                if ((listY_Count < 1) || (Array.IndexOf(listY, pnt.Y, 0, listY_Count) < 0)) {
                    listY[listY_Count] = pnt.Y;
                    listY_Count++;
                }
                sp = pnt;
                src++;
            }

            // Each unordered pair of edges is tested once. ln2 entries at or before ln1's position
            // are skipped, and the outer loop stops before the last edge, which has no later
            // partner. A crossing point is kept only when both edges' IsOnLine accept it, and its
            // X and Y are added if not already present.
            if (isInter) {
                PointD cp;
                int x = 0, y;
                if (listLine_Count > 0) {
                    foreach (LineD ln1 in listLine) {
                        y = 0;
                        foreach (LineD ln2 in listLine) {
                            if (y <= x) {
                                y++;
                                continue;
                            }
                            if (ln1.ObjIndex != ln2.ObjIndex)
                            if (Geometry.GetIntersectionOfLineFunctions(ln1, ln2, out cp)) {
                                if (ln2.IsOnLine(cp) && ln1.IsOnLine(cp)) {
                                    if ((listX_Count < 1) || (Array.IndexOf(listX, cp.X, 0, listX_Count) < 0)) {
                                        listX_Count++;
                                        // Here the count grows past p.Length, so the buffer is
                                        // checked after each increment.
                                        CheckBuffer(ref listX, listX_Count);
                                        listX[listX_Count - 1] = cp.X;
                                    }
                                    if ((listY_Count < 1) || (Array.IndexOf(listY, cp.Y, 0, listY_Count) < 0)) {
                                        listY_Count++;
                                        CheckBuffer(ref listY, listY_Count);
                                        listY[listY_Count - 1] = cp.Y;
                                    }
                                }
                            }
                            // foreach walks the whole over-allocated array, so these counter
                            // checks stop it at the live count.
                            if (++y >= listLine_Count) break;
                        }
                        if (++x >= listLine_Count - 1) break;
                    }
                }
            }
            // Only the live range is sorted; the unsorted tail is excluded by the counters in
            // every later loop.
            Array.Sort(listX, 0, listX_Count);
            Array.Sort(listY, 0, listY_Count);

            int srcB = 0;
            if (listLine_Count > 0) {
                foreach (LineD ln in listLine) {
                    // Horizontal edges are dropped: they have no extent in Y inside a band, and
                    // there is no single X on them for a given Y to sort by.
                    if ((ln.P2.Y - ln.P1.Y) != 0) {
                        Lines_Count++;
                        CheckBuffer(ref Lines, Lines_Count);
                        Lines[Lines_Count - 1].FX = ln;
                    }
                    if (++srcB >= listLine_Count) break;
                }
            }

            // A span needs a left and a right edge, so with fewer than two non-horizontal edges no
            // band is built.
            if (Lines_Count < 2) return;

            // For each distinct X the loop stops before the last one. mmD gathers the Y values of
            // the edges there. A vertical edge at that X adds both of its ends. Any other edge
            // adds its Y at xVal when IsXinMinAndMax(xVal) holds and MaxX is greater than xVal, so
            // an edge is not counted at its right end.
            mmD = new MaxMinD();
            isInitMmD = false;
            lastIndex = listX_Count - 1;
            xIndex = 0;
            foreach (double xVal in listX) {
                isInitMmD = true;
                srcB = 0;
                if (Lines_Count > 0) {
                    foreach (PartLineForSacn ln in Lines) {
                        if ((ln.FX.MinX == xVal) && (ln.FX.MaxX == xVal)) {
                            if (isInitMmD) {
                                mmD.InitValue(ln.FX.MinY);
                                isInitMmD = false;
                            } else {
                                mmD.SetValue(ln.FX.MinY);
                            }
                            mmD.SetValue(ln.FX.MaxY);
                        } else if (ln.FX.IsXinMinAndMax(xVal) && (ln.FX.MaxX > xVal)) {
                            mmVal = Geometry.GetPointYOnLineFunction(ln.FX, xVal);
                            if (isInitMmD) {
                                mmD.InitValue(mmVal);
                                isInitMmD = false;
                            } else {
                                mmD.SetValue(mmVal);
                            }
                        }
                        if (++srcB >= Lines_Count) break;
                    }
                }
                srcB = 0;
                // Using the same edge selection as above, an edge's BottomMode becomes Terminal
                // when its Y here equals the largest gathered Y, and its TopMode becomes Terminal
                // when its Y equals the smallest; otherwise each becomes WayPoint. An edge is
                // marked again at every X it covers, so the marks from the last such X are the
                // ones kept.
                foreach (PartLineForSacn ln in Lines) {
                    if ((ln.FX.MinX == xVal) && (ln.FX.MaxX == xVal)) {
                        if (ln.FX.MaxY == mmD.Max) {
                            ln.BottomMode = PartLineAreaMode.Terminal;
                        } else {
                            ln.BottomMode = PartLineAreaMode.WayPoint;
                        }
                        if (ln.FX.MinY == mmD.Min) {
                            ln.TopMode = PartLineAreaMode.Terminal;
                        } else {
                            ln.TopMode = PartLineAreaMode.WayPoint;
                        }
                    } else if (ln.FX.IsXinMinAndMax(xVal) && (ln.FX.MaxX > xVal)) {
                        mmVal = Geometry.GetPointYOnLineFunction(ln.FX, xVal);
                        if (mmVal == mmD.Max) {
                            ln.BottomMode = PartLineAreaMode.Terminal;
                        } else {
                            ln.BottomMode = PartLineAreaMode.WayPoint;
                        }
                        if (mmVal == mmD.Min) {
                            ln.TopMode = PartLineAreaMode.Terminal;
                        } else {
                            ln.TopMode = PartLineAreaMode.WayPoint;
                        }
                    }
                    if (++srcB >= Lines_Count) break;
                }
                if (++xIndex >= lastIndex) break;
            }

            comparer = new LineXComparer();
            lastIndex = listY_Count - 1;
            yIndex = 0;
            // Each iteration builds one band from yVal to the next sorted Y. For a square with Ys
            // 0 and 10, the two vertical edges both cross the band at cY 5 and sort to X 0 and X
            // 10, giving one span.
            foreach (double yVal in listY) {
                // yMax is the next sorted boundary. The loop stops after index listY_Count - 2, so
                // yIndex + 1 stays within the live values. Every vertex Y is a boundary, so no edge
                // starts or ends strictly inside a band. With isInter every crossing Y is also a
                // boundary, so the X order found at the midpoint holds for the whole band.
                yMax = listY[(yIndex + 1)];
                yMin = yVal;
                cY = (yMin + yMax) / 2;
                listLX_Count = 0;
                srcB = 0;
                if (Lines_Count > 0) {
                    foreach (PartLineForSacn ln in Lines) {
                        // An edge joins the band when IsYinMinAndMax(yVal) holds and it extends
                        // below yVal, so an edge ending exactly at yVal belongs only to the band
                        // above. XofCenterY is overwritten for every band, so after the call it
                        // holds the value from the last band the edge crossed.
                        if (ln.FX.IsYinMinAndMax(yVal) && (ln.FX.MaxY > yVal)) {
                            ln.XofCenterY = Geometry.GetPointXOnLineFunction(ln.FX, cY);
                            listLX_Count++;
                            CheckBuffer(ref listLX, listLX_Count);
                            listLX[listLX_Count - 1] = ln;
                        }
                        if (++srcB >= Lines_Count) break;
                    }
                }
                Array.Sort<PartLineForSacn>(listLX, 0, listLX_Count, comparer);
                PolySet_Count++;
                CheckBuffer(ref PolySet, PolySet_Count);
                poly = PolySet[PolySet_Count - 1];
                // The PartPolyForScan may be left from an earlier call, so its span count is
                // reset; its span objects are reused as well.
                poly.Lines_Count = 0;
                poly.StartY = yVal;
                // For yVal 0 and yMax 10, EndY is 9, so bands do not share their boundary row. For
                // a band thinner than 1, such as 0 to 0.5, EndY stays 0.5.
                if ((yIndex < lastIndex) && (yVal <= yMax - 1)) {
                    poly.EndY = yMax - 1;
                } else {
                    poly.EndY = yMax;
                }
                {                    
                    srcA = 0;
                    {
                        // Sorted edges are paired in order, (0,1), (2,3) and so on, with isBfLine
                        // switching between taking a left edge and emitting a span. With three
                        // edges, the first two are paired and srcA reaches 2, so the break drops
                        // the third.
                        PartLineForSacn bfLine = null;
                        bool isBfLine;
                        isBfLine = true;
                        if (listLX_Count > 0) {
                            foreach (PartLineForSacn ln in listLX) {
                                if (isBfLine) {
                                    isBfLine = false;
                                    if (++srcA >= listLX_Count) break;
                                    bfLine = ln;
                                    continue;
                                }
                                isBfLine = true;
                                poly.Lines_Count++;
                                CheckBuffer(ref poly.Lines, poly.Lines_Count);
                                span = poly.Lines[poly.Lines_Count - 1];
                                span.Line1 = bfLine;
                                span.Line2 = ln;
                                // A span's top is Terminal when one of its edges is marked
                                // Terminal at the top and starts exactly at this band's yVal;
                                // otherwise it is WayPoint.
                                if (((span.Line1.TopMode == PartLineAreaMode.Terminal) && (span.Line1.FX.MinY == yVal))
                                        || ((span.Line2.TopMode == PartLineAreaMode.Terminal) && (span.Line2.FX.MinY == yVal))) {
                                    span.TopMode = PartLineAreaMode.Terminal;
                                } else {
                                    span.TopMode = PartLineAreaMode.WayPoint;
                                }
                                // Likewise, the bottom is Terminal when an edge marked Terminal at
                                // the bottom ends exactly at yMax, the next sorted Y, not at EndY.
                                if (((span.Line1.BottomMode == PartLineAreaMode.Terminal) && (span.Line1.FX.MaxY == yMax))
                                        || ((span.Line2.BottomMode == PartLineAreaMode.Terminal) && (span.Line2.FX.MaxY == yMax))) {
                                    span.BottomMode = PartLineAreaMode.Terminal;
                                } else {
                                    span.BottomMode = PartLineAreaMode.WayPoint;
                                }
                                if (++srcA >= listLX_Count - 1) break;
                            }
                        }
                        // This break sits inside the band loop and keeps yIndex + 1 within the
                        // live Y values.
                        if (++yIndex >= lastIndex) break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same bands as the two-argument overload and also attaches value lines for
        /// depth, Housen, color and texture, chosen by the flags gathered into _TargetValueMode.
        /// EndY is always the next sorted Y here, and the crossing search tests each pair of edges
        /// in both orders.
        /// </summary>
        public virtual void SetLineFunctions(PointD3D[] p, Housen[] hs, System.Drawing.Color[] c, PointD[] tx, bool isInter) {
            bool hasDepth;
            MaxMinD mmD;
            bool isInitMmD;
            double mmVal, cY, yMax, yMin;
            int lastIndex, xIndex;
            int src = 0, yIndex = 0;
            int srcA;

            PointD3D sp;
            PointD ep;

            LineXComparer comparer;

            PartLinesForScan span;

            PartLineForSacn lineItem;

            PartPolyForScan poly;

            _IsInterSected = isInter;

            ScanTargetValueMode valueMode = ScanTargetValueMode.Non;

            Lines_Count = 0;
            PolySet_Count = 0;

            // Here the empty check comes before any buffer or coordinate-list reset, so an empty p
            // leaves listX_Count and listY_Count from an earlier call.
            if (p.Length < 1) {
                return;
            }

            // Depth is attached only when at least one point has a non-zero Z.
            hasDepth = false;
            foreach (PointD3D pnt in p) {
                if (pnt.Z != 0) {
                    hasDepth = true;
                    break;
                }
            }
            if (hasDepth) valueMode |= ScanTargetValueMode.Z;

            // Each optional array is used only when it has exactly one entry per point; a null
            // array or one of another length is skipped without an error.
            if ((hs != null) && (hs.Length == p.Length)) {
                valueMode |= ScanTargetValueMode.Housen;
            }
            if ((c != null) && (c.Length == p.Length)) {
                valueMode |= ScanTargetValueMode.Color;
            }
            if ((tx != null) && (tx.Length == p.Length)) {
                valueMode |= ScanTargetValueMode.Texture;
            }
            _TargetValueMode = valueMode;


            listX_Count = 0;
            listY_Count = 0;
            CheckBuffer(ref listX, p.Length);
            CheckBuffer(ref listY, p.Length);

            sp = p[p.Length - 1];

            listLine_Count = 0;
            src = 0;
            foreach (PointD3D pnt in p) {
                listLine_Count++;
                CheckBuffer(ref listLine, listLine_Count);
                listLine[src].SetLine((PointD)sp, (PointD)pnt);
                listLine[src].ObjIndex = src;
                if ((listX_Count < 1) || (Array.IndexOf(listX, pnt.X, 0, listX_Count) < 0)) {
                    listX[listX_Count] = pnt.X;
                    listX_Count++;
                }
                if ((listY_Count < 1) || (Array.IndexOf(listY, pnt.Y, 0, listY_Count) < 0)) {
                    listY[listY_Count] = pnt.Y;
                    listY_Count++;
                }
                sp = pnt;
                src++;
            }

            // Each value line pairs a vertex's value with its Y and runs from the previous vertex
            // to the current one, as listLine does, so entry i belongs to edge i. An edge from Z 2
            // at Y 0 to Z 6 at Y 10 gives a line from (2,0) to (6,10), whose linear value at Y 5
            // is 4.
            listFZ_Count = 0;
            if ((valueMode & ScanTargetValueMode.Z) != 0) {
                sp = p[p.Length - 1];
                ep = new PointD(sp.Z, sp.Y);
                src = 0;
                foreach (PointD3D pnt in p) {
                    PointD vp = new PointD(pnt.Z, pnt.Y);
                    listFZ_Count++;
                    CheckBuffer(ref listFZ, listFZ_Count);
                    listFZ[listFZ_Count - 1].SetLine(ep, vp);
                    listFZ[listFZ_Count - 1].ObjIndex = src;
                    ep = vp;
                    src++;
                }
            }

            listFHs_Count = 0;
            // The three Housen components get separate lines so that each can be read against Y on
            // its own.
            if ((valueMode & ScanTargetValueMode.Housen) != 0) {
                sp = p[p.Length - 1];
                Housen sH = hs[p.Length - 1];
                PointD spsX = new PointD(sH.HX, sp.Y);
                PointD spsY = new PointD(sH.HY, sp.Y);
                PointD spsZ = new PointD(sH.HZ, sp.Y);
                src = 0;
                foreach (PointD3D pnt in p) {
                    sH = hs[src];
                    PointD epsX = new PointD(sH.HX, pnt.Y);
                    PointD epsY = new PointD(sH.HY, pnt.Y);
                    PointD epsZ = new PointD(sH.HZ, pnt.Y);
                    listFHs_Count++;
                    CheckBuffer(ref listFHsX, listFHs_Count);
                    CheckBuffer(ref listFHsY, listFHs_Count);
                    CheckBuffer(ref listFHsZ, listFHs_Count);
                    listFHsX[listFHs_Count - 1].SetLine(spsX, epsX);
                    listFHsY[listFHs_Count - 1].SetLine(spsY, epsY);
                    listFHsZ[listFHs_Count - 1].SetLine(spsZ, epsZ);
                    spsX = epsX;
                    spsY = epsY;
                    spsZ = epsZ;
                    src++;
                }
            }

            listFCr_Count = 0;
            // R, G and B become separate lines, held here in variables named X, Y and Z, so that
            // each channel can be read against Y on its own.
            if ((valueMode & ScanTargetValueMode.Color) != 0) {
                sp = p[p.Length - 1];
                System.Drawing.Color sC = c[p.Length - 1];
                PointD spsX = new PointD(sC.R, sp.Y);
                PointD spsY = new PointD(sC.G, sp.Y);
                PointD spsZ = new PointD(sC.B, sp.Y);
                src = 0;
                foreach (PointD3D pnt in p) {
                    sC = c[src];
                    PointD epsX = new PointD(sC.R, pnt.Y);
                    PointD epsY = new PointD(sC.G, pnt.Y);
                    PointD epsZ = new PointD(sC.B, pnt.Y);
                    listFCr_Count++;
                    CheckBuffer(ref listFCrR, listFCr_Count);
                    CheckBuffer(ref listFCrG, listFCr_Count);
                    CheckBuffer(ref listFCrB, listFCr_Count);
                    listFCrR[listFCr_Count - 1].SetLine(spsX, epsX);
                    listFCrG[listFCr_Count - 1].SetLine(spsY, epsY);
                    listFCrB[listFCr_Count - 1].SetLine(spsZ, epsZ);
                    spsX = epsX;
                    spsY = epsY;
                    spsZ = epsZ;
                    src++;
                }
            }
            listFTx_Count = 0;
            // Texture X and texture Y get separate lines against Y, built the same way as the
            // other value lines.
            if ((valueMode & ScanTargetValueMode.Texture) != 0) {
                sp = p[p.Length - 1];
                PointD sTx = tx[p.Length - 1];
                PointD spsX = new PointD(sTx.X, sp.Y);
                PointD spsY = new PointD(sTx.Y, sp.Y);
                src = 0;
                foreach (PointD3D pnt in p) {
                    sTx = tx[src];
                    PointD epsX = new PointD(sTx.X, pnt.Y);
                    PointD epsY = new PointD(sTx.Y, pnt.Y);
                    listFTx_Count++;
                    CheckBuffer(ref listFTxX, listFTx_Count);
                    CheckBuffer(ref listFTxY, listFTx_Count);
                    listFTxX[listFTx_Count - 1].SetLine(spsX, epsX);
                    listFTxY[listFTx_Count - 1].SetLine(spsY, epsY);
                    spsX = epsX;
                    spsY = epsY;
                    src++;
                }
            }

            // Unlike the two-argument overload, no pair is skipped, so each pair of edges is
            // tested in both orders and the IndexOf checks keep one copy of each X and Y.
            if (isInter) {
                PointD cp;
                int x = 0, y;
                if (listLine_Count > 0) {
                    foreach (LineD ln1 in listLine) {
                        y = 0;
                        foreach (LineD ln2 in listLine) {
                            if (ln1.ObjIndex != ln2.ObjIndex)
                            if (Geometry.GetIntersectionOfLineFunctions(ln1, ln2, out cp)) {
                                if (ln2.IsOnLine(cp) && ln1.IsOnLine(cp)) {
                                    if ((listX_Count < 1) || (Array.IndexOf(listX, cp.X, 0, listX_Count) < 0)) {
                                        listX_Count++;
                                        CheckBuffer(ref listX, listX_Count);
                                        listX[listX_Count - 1] = cp.X;
                                    }
                                    if ((listY_Count < 1) || (Array.IndexOf(listY, cp.Y, 0, listY_Count) < 0)) {
                                        listY_Count++;
                                        CheckBuffer(ref listY, listY_Count);
                                        listY[listY_Count - 1] = cp.Y;
                                    }
                                }
                            }
                            if (++y >= listLine_Count) break;
                        }
                        if (++x >= listLine_Count) break;
                    }
                }
            }
            Array.Sort(listX, 0, listX_Count);
            Array.Sort(listY, 0, listY_Count);

            src = 0;
            foreach (LineD ln in listLine) {
                if ((ln.P2.Y - ln.P1.Y) != 0) {
                    Lines_Count++;
                    CheckBuffer(ref Lines, Lines_Count);
                    lineItem = Lines[Lines_Count - 1];
                    lineItem.FX = ln;
                    // Values must be cleared because this PartLineForSacn may be reused from an
                    // earlier call, and Dictionary.Add throws on a key that is already present.
                    lineItem.Values.Clear();
                    if (listFZ_Count > 0) {
                        // ln.ObjIndex is the edge's position in listLine, which is also its
                        // position in every value-line array.
                        lineItem.Values.Add(ScanFunctionIndex.Z, listFZ[ln.ObjIndex]);
                    }
                    if (listFHs_Count > 0) {
                        lineItem.Values.Add(ScanFunctionIndex.HsX, listFHsX[ln.ObjIndex]);
                        lineItem.Values.Add(ScanFunctionIndex.HsY, listFHsY[ln.ObjIndex]);
                        lineItem.Values.Add(ScanFunctionIndex.HsZ, listFHsZ[ln.ObjIndex]);
                    }
                    if (listFCr_Count > 0) {
                        lineItem.Values.Add(ScanFunctionIndex.CrR, listFCrR[ln.ObjIndex]);
                        lineItem.Values.Add(ScanFunctionIndex.CrG, listFCrG[ln.ObjIndex]);
                        lineItem.Values.Add(ScanFunctionIndex.CrB, listFCrB[ln.ObjIndex]);
                    }
                    if (listFTx_Count > 0) {
                        lineItem.Values.Add(ScanFunctionIndex.TxX, listFTxX[ln.ObjIndex]);
                        lineItem.Values.Add(ScanFunctionIndex.TxY, listFTxY[ln.ObjIndex]);
                    }
                }
                if (++src >= listLine_Count) break;
            }

            if (Lines_Count < 2) return;

            // Same X pass as in the two-argument overload: it sets each edge's TopMode and
            // BottomMode from the smallest and largest Y gathered at each X.
            mmD = new MaxMinD();
            isInitMmD = false;
            lastIndex = listX_Count - 1;
            xIndex = 0;
            foreach (double xVal in listX) {
                isInitMmD = true;
                src = 0;
                if (Lines_Count > 0) {
                    foreach (PartLineForSacn ln in Lines) {
                        if ((ln.FX.MinX == xVal) && (ln.FX.MaxX == xVal)) {
                            if (isInitMmD) {
                                mmD.InitValue(ln.FX.MinY);
                                isInitMmD = false;
                            } else {
                                mmD.SetValue(ln.FX.MinY);
                            }
                            mmD.SetValue(ln.FX.MaxY);
                        } else if (ln.FX.IsXinMinAndMax(xVal) && (ln.FX.MaxX > xVal)) {
                            mmVal = Geometry.GetPointYOnLineFunction(ln.FX, xVal);
                            if (isInitMmD) {
                                mmD.InitValue(mmVal);
                                isInitMmD = false;
                            } else {
                                mmD.SetValue(mmVal);
                            }
                        }
                        if (++src >= Lines_Count) break;
                    }
                }
                src = 0;
                foreach (PartLineForSacn ln in Lines) {
                    if ((ln.FX.MinX == xVal) && (ln.FX.MaxX == xVal)) {
                        if (ln.FX.MaxY == mmD.Max) {
                            ln.BottomMode = PartLineAreaMode.Terminal;
                        } else {
                            ln.BottomMode = PartLineAreaMode.WayPoint;
                        }
                        if (ln.FX.MinY == mmD.Min) {
                            ln.TopMode = PartLineAreaMode.Terminal;
                        } else {
                            ln.TopMode = PartLineAreaMode.WayPoint;
                        }
                    } else if (ln.FX.IsXinMinAndMax(xVal) && (ln.FX.MaxX > xVal)) {
                        mmVal = Geometry.GetPointYOnLineFunction(ln.FX, xVal);
                        if (mmVal == mmD.Max) {
                            ln.BottomMode = PartLineAreaMode.Terminal;
                        } else {
                            ln.BottomMode = PartLineAreaMode.WayPoint;
                        }
                        if (mmVal == mmD.Min) {
                            ln.TopMode = PartLineAreaMode.Terminal;
                        } else {
                            ln.TopMode = PartLineAreaMode.WayPoint;
                        }
                    }
                    if (++src >= Lines_Count) break;
                }
                if (++xIndex >= lastIndex) break;
            }

            // Same band loop as in the two-argument overload, except for how EndY is set.
            comparer = new LineXComparer();
            lastIndex = listY_Count - 1;
            yIndex = 0;
            foreach (double yVal in listY) {
                yMax = listY[(yIndex + 1)];
                yMin = yVal;
                cY = (yMin + yMax) / 2;
                listLX_Count = 0;
                src = 0;
                foreach (PartLineForSacn ln in Lines) {
                    if (ln.FX.IsYinMinAndMax(yVal) && (ln.FX.MaxY > yVal)) {
                        ln.XofCenterY = Geometry.GetPointXOnLineFunction(ln.FX, cY);
                        listLX_Count++;
                        CheckBuffer(ref listLX, listLX_Count);
                        listLX[listLX_Count - 1] = ln;
                    }
                    if (++src >= Lines_Count) break;
                }
                Array.Sort<PartLineForSacn>(listLX, 0, listLX_Count, comparer);
                PolySet_Count++;
                CheckBuffer(ref PolySet, PolySet_Count);
                poly = PolySet[PolySet_Count - 1];
                poly.Lines_Count = 0;
                poly.StartY = yVal;
                // Here EndY is the next boundary itself, so adjacent bands share their boundary Y.
                // For Ys 0 and 10, EndY is 10.
                poly.EndY = yMax;
                {
                    srcA = 0;
                    {
                        PartLineForSacn bfLine = null;
                        if (listLX_Count > 0) {
                            foreach (PartLineForSacn ln in listLX) {
                                // Even positions take a left edge and odd positions close a span.
                                // If the count is odd, the last edge raises srcA to listLX_Count,
                                // hits the break and is left unpaired.
                                if (srcA % 2 == 0) {
                                    srcA++;
                                    bfLine = ln;
                                    if (srcA < listLX_Count) {
                                        continue;
                                    }
                                    break;
                                }
                                poly.Lines_Count++;
                                CheckBuffer(ref poly.Lines, poly.Lines_Count);
                                span = poly.Lines[poly.Lines_Count - 1];
                                span.Line1 = bfLine;
                                span.Line2 = ln;
                                if (((span.Line1.TopMode == PartLineAreaMode.Terminal) && (span.Line1.FX.MinY == yVal))
                                        || ((span.Line2.TopMode == PartLineAreaMode.Terminal) && (span.Line2.FX.MinY == yVal))) {
                                    span.TopMode = PartLineAreaMode.Terminal;
                                } else {
                                    span.TopMode = PartLineAreaMode.WayPoint;
                                }
                                if (((span.Line1.BottomMode == PartLineAreaMode.Terminal) && (span.Line1.FX.MaxY == yMax))
                                        || ((span.Line2.BottomMode == PartLineAreaMode.Terminal) && (span.Line2.FX.MaxY == yMax))) {
                                    span.BottomMode = PartLineAreaMode.Terminal;
                                } else {
                                    span.BottomMode = PartLineAreaMode.WayPoint;
                                }
                                if (++srcA >= listLX_Count - 1) break;
                            }
                        }
                        if (++yIndex >= lastIndex) break;
                    }
                }
            }
        }

    }

    /// <summary>
    /// One band, running from StartY to EndY; only the first Lines_Count entries of Lines are live.
    /// </summary>
    public class PartPolyForScan {
        public int Lines_Count;
        public PartLinesForScan[] Lines = new PartLinesForScan[1];

        public double StartY, EndY;
    }
    /// <summary>
    /// A span between two edges, with Line1 having the smaller XofCenterY. TopMode and BottomMode
    /// are set when the span is made, while the edges' own modes are shared by every band those
    /// edges cross.
    /// </summary>
    public class PartLinesForScan {
        public PartLineForSacn Line1, Line2;
        public PartLineAreaMode TopMode, BottomMode;
    }
    /// <summary>
    /// One non-horizontal edge. FX is its line in the (X, Y) plane, and Values holds its value
    /// lines keyed by ScanFunctionIndex, filled only by the five-argument overload.
    /// </summary>
    public class PartLineForSacn {
        public LineD FX;

        /// <summary>
        /// X of this edge at the middle Y of the band being built; the band loop uses it as the
        /// sort key.
        /// </summary>
        public double XofCenterY;

        public System.Collections.Generic.Dictionary<ScanFunctionIndex, LineD> Values = new System.Collections.Generic.Dictionary<ScanFunctionIndex, LineD>();

        public PartLineAreaMode TopMode, BottomMode;
    }
}
