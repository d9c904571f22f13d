/*
 * Scans polygons one row at a time and, for each horizontal span, works out depth, Housen, colour
 * and texture values at the span's two ends before passing them to the base class's ChangeX. Scan
 * first builds two delegate lists from the flags in ScanData.TargetValueMode. For every span the Y
 * delegates read each quantity at the current y along the left and right edges and store a line
 * from start value to end value in the InnerFX fields. The X delegates then read those lines at
 * the span ends into _ValueForScan and _ValueForScan2. Quantities whose flag is off keep the
 * constants given to SetBaseValue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CGDrawLibrary.Scan
{
    /// <summary>
    /// Holds one set of scanned values; a new instance has Z zero and BColor as three zero bytes.
    /// </summary>
    public class ScanValue
    {
        public double Z;
        public Housen Housen;
        public Color Color;
        public PointD Texture;
        /// <summary>
        /// Colour bytes in blue, green, red order, as SetBaseValue writes them; kept apart from
        /// Color.
        /// </summary>
        public byte[] BColor = new byte[3];
    }

    public class ValuePolyScanner : BasePolyScanner
    {

        /// <summary>
        /// Per-row step: gets the edge pair, the row's y and the span's ends at that y.
        /// </summary>
        protected delegate void SetInnerScanYValueDG(PartLinesForScan lines,double y,double x0,double x1);

        /// <summary>
        /// Built per span from (start value, x0) to (end value, x1), so the same lookup that gives
        /// an edge's x at a given y gives the value at a given screen x; every InnerFX field has
        /// this form.
        /// </summary>
        protected LineD InnerFX_Z;

        protected LineD InnerFX_HsX;
        protected LineD InnerFX_HsY;
        protected LineD InnerFX_HsZ;

        protected LineD InnerFX_CrR;
        protected LineD InnerFX_CrG;
        protected LineD InnerFX_CrB;

        protected LineD InnerFX_TxX;
        protected LineD InnerFX_TxY;


        /// <summary>
        /// Values read on the left (v0) and right (v1) edge at the current y; overwritten for each
        /// span.
        /// </summary>
        protected InnerScanValue v0 = new InnerScanValue();
        protected InnerScanValue v1 = new InnerScanValue();

        protected delegate void SetScanXValueDG(double x0,double x1);

        /// <summary>
        /// Filled by setInnerFunction; each Y delegate must run before the X delegates, because the
        /// X step reads the InnerFX lines that the Y step just built.
        /// </summary>
        protected List<SetInnerScanYValueDG> _SetInnerScanYValue = new List<SetInnerScanYValueDG>();
        protected List<SetScanXValueDG> _SetScanXValue = new List<SetScanXValueDG>();

        public ValuePolyScanner() : base() { }
        public ValuePolyScanner(BasePolyDataForScan data) : base(data) { }

        /// <summary>
        /// Sets the constants kept for any quantity whose flag is off; both span-end objects get
        /// the same values, so such a quantity stays flat across a span.
        /// </summary>
        public void SetBaseValue(double z, Housen hs, Color c, PointD tx)
        {
            _ValueForScan.Z = z;
            _ValueForScan.Housen = hs;
            _ValueForScan.Color = c;
            _ValueForScan.BColor[0] = c.B;
            _ValueForScan.BColor[1] = c.G;
            _ValueForScan.BColor[2] = c.R;
            _ValueForScan.Texture = tx;

            _ValueForScan2.Z = z;
            _ValueForScan2.Housen = hs;
            _ValueForScan2.Color = c;
            _ValueForScan2.BColor[0] = c.B;
            _ValueForScan2.BColor[1] = c.G;
            _ValueForScan2.BColor[2] = c.R;
            _ValueForScan2.Texture = tx;
        }

        public void SetBaseValue(double z)
        {
            _ValueForScan.Z = z;
            _ValueForScan2.Z = z;
        }

        public void SetBaseValue(Housen hs)
        {
            _ValueForScan.Housen = hs;
            _ValueForScan2.Housen = hs;
        }

        /// <summary>
        /// Keeps Color and BColor in step on both span-end objects.
        /// </summary>
        public void SetBaseValue(Color c)
        {
            _ValueForScan.Color = c;
            _ValueForScan.BColor[0] = c.B;
            _ValueForScan.BColor[1] = c.G;
            _ValueForScan.BColor[2] = c.R;

            _ValueForScan2.Color = c;
            _ValueForScan2.BColor[0] = c.B;
            _ValueForScan2.BColor[1] = c.G;
            _ValueForScan2.BColor[2] = c.R;
        }

        public void SetBaseValue( PointD tx)
        {
            _ValueForScan.Texture = tx;
            _ValueForScan2.Texture = tx;
        }

        /// <summary>
        /// The delegate lists are rebuilt on every call, so a change to TargetValueMode between
        /// scans takes effect on the next scan.
        /// </summary>
        public override void Scan()
        {
            setInnerFunction();
            base.Scan();
        }
        public override void Scan(double minX,double maxX,double minY,double maxY)
        {
            setInnerFunction();
            base.Scan(minX,maxX,minY,maxY);
        }

        /// <summary>
        /// Looks up the span holding the point (x, y) and runs the same delegates for it; it does
        /// not call setInnerFunction, so it uses the lists from the latest Scan, and before any
        /// Scan they are empty and the SetBaseValue constants come back unchanged.
        /// </summary>
        public override ScanValue GetValue(double x,double y)
        {
            ScanValue ret = new ScanValue();
            double x0,x1;

            int i = 0;
            // The counters stop the walk after PolySet_Count polygons and Lines_Count edge pairs,
            // even if the collections hold more.
            foreach (PartPolyForScan p in ScanData.PolySet)
            {
                if (p.StartY <= y && y<=p.EndY)
                {
                    int j = 0;
                    foreach (PartLinesForScan l in p.Lines)
                    {
                        x0 = Geometry.GetPointXOnLineFunction(l.Line1.FX, y);
                        x1 = Geometry.GetPointXOnLineFunction(l.Line2.FX, y);

                        // Both ends are inclusive, so a point on an edge counts as inside, and the
                        // first matching span wins.
                        if (x0 <= x && x <= x1)
                        {
                            foreach (SetInnerScanYValueDG dg in _SetInnerScanYValue)
                            {
                                dg(l, y, x0, x1);
                            }
                            foreach (SetScanXValueDG dg in _SetScanXValue)
                            {
                                dg(x0, x1);
                            }
                            // Returns the shared _ValueForScan object itself, so the next scan or
                            // lookup overwrites what the caller holds.
                            return _ValueForScan;
                        }
                        
                        j++; if (j >= p.Lines_Count){ break;}
                    }
                }
                i++; if (i >= ScanData.PolySet_Count){ break;}
            }

            // Reached when no span covers the point: a fresh ScanValue with default fields.
            return ret;
        }

        protected void setInnerFunction()
        {
            // Clearing first stops repeated scans from adding the same delegates twice.
            _SetInnerScanYValue.Clear();
            _SetScanXValue.Clear();

            // Flags can be combined; each set flag adds one Y and one X delegate, in the order Z,
            // Housen, Color, Texture.
            ScanTargetValueMode mode = ScanData.TargetValueMode;
            if ((mode & ScanTargetValueMode.Z) != 0)
            {
                _SetInnerScanYValue.Add(new SetInnerScanYValueDG(SetInnerScanYValue_Z));
                _SetScanXValue.Add(new SetScanXValueDG(SetScanXValue_Z));
            }
            if ((mode & ScanTargetValueMode.Housen) != 0)
            {
                _SetInnerScanYValue.Add(new SetInnerScanYValueDG(SetInnerScanYValue_Hs));
                _SetScanXValue.Add(new SetScanXValueDG(SetScanXValue_Hs));
            }
            if ((mode & ScanTargetValueMode.Color) != 0)
            {
                _SetInnerScanYValue.Add(new SetInnerScanYValueDG(SetInnerScanYValue_C));
                _SetScanXValue.Add(new SetScanXValueDG(SetScanXValue_C));
            }
            if ((mode & ScanTargetValueMode.Texture) != 0)
            {
                _SetInnerScanYValue.Add(new SetInnerScanYValueDG(SetInnerScanYValue_Tx));
                _SetScanXValue.Add(new SetScanXValueDG(SetScanXValue_Tx));
            }
            return;
        }

        /// <summary>
        /// Unclipped row: the span runs from the left edge's x to the right edge's x at this y.
        /// </summary>
        protected override void scanOneLine(PartLinesForScan lines, double y,short posY)
        {
            double x0,x1;
           
            x0 = Geometry.GetPointXOnLineFunction(lines.Line1.FX, y);
            x1 = Geometry.GetPointXOnLineFunction(lines.Line2.FX, y);

            foreach (SetInnerScanYValueDG dg in _SetInnerScanYValue)
            {
                dg(lines, y, x0, x1);
            }
            scanX(x0, x1);
        }

        protected override void scanOneLine(PartLinesForScan lines, double y,short posY,double minX,double maxX)
        {
            double x0,x1;
           
            x0 = Geometry.GetPointXOnLineFunction(lines.Line1.FX, y);
            x1 = Geometry.GetPointXOnLineFunction(lines.Line2.FX, y);

            // The span goes on only when this test on the clip range and the span passes; the
            // right end is widened by just under half a pixel first.
            if (CGCulc.TestAreaAB(minX, maxX, x0, x1 + 0.4999))
            {
                // The Y delegates take the polygon edges before the span is clamped, so the
                // values at the clipped ends are read from the edge-to-edge interpolation.
                foreach (SetInnerScanYValueDG dg in _SetInnerScanYValue)
                {
                    dg(lines, y, x0, x1);
                }

                // Clamping comes after the Y step, so the clipped ends still get values from the
                // full edge-to-edge line.
                if (x0 < minX) { x0 = minX; }
                if (x1 > maxX) { x1 = maxX; }
                scanX(x0, x1);
            }
        }

        protected override void scanX(double x0,double x1)
        {
            // b is where a span of whole-pixel length starting at x0 ends; when it falls short of
            // e, the end pixel e is sent on its own.
            int b = toInt(x0 + Math.Truncate(x1 - x0));
            // For x0 = 2.3 and x1 = 5.8 the whole-pixel length is 3, so b comes from 5.3 while e
            // comes from 5.8.
            int e = toInt(x1);

            // The X delegates get the ends as passed here, which in the clipped path are already
            // clamped to minX and maxX.
            foreach (SetScanXValueDG dg in _SetScanXValue)
            {
                dg(x0,x1);
            }


            ChangeX(toInt(x0),b,_ValueForScan,_ValueForScan2);
            // Sends the end pixel alone only when it lies past b, so no pixel is sent twice.
            if (b < e) { ChangeX(e, e, _ValueForScan, _ValueForScan2); }

            return;
        }


        /// <summary>
        /// Reads Z on both edges at y, then spans x0 to x1 with it.
        /// </summary>
        protected void SetInnerScanYValue_Z(PartLinesForScan lines, double y,double x0,double x1)
        {
            v0.Z = Geometry.GetPointXOnLineFunction(lines.Line1.Values[ScanFunctionIndex.Z], y);
            v1.Z = Geometry.GetPointXOnLineFunction(lines.Line2.Values[ScanFunctionIndex.Z], y);

            // For x0 = 10 with Z 0 and x1 = 20 with Z 100, the line passes through (0, 10) and
            // (100, 20), so reading it at x = 15 gives 50.
            PointD s = new PointD(v0.Z ,x0 );
            PointD e = new PointD(v1.Z ,x1 );
            InnerFX_Z = new LineD(s,e,0);

            return;
        }

        /// <summary>
        /// Same as the Z step, once for each of the three Housen components.
        /// </summary>
        protected void SetInnerScanYValue_Hs(PartLinesForScan lines, double y,double x0,double x1)
        {
            v0.HsX = Geometry.GetPointXOnLineFunction(lines.Line1.Values[ScanFunctionIndex.HsX], y);
            v0.HsY = Geometry.GetPointXOnLineFunction(lines.Line1.Values[ScanFunctionIndex.HsY], y);
            v0.HsZ = Geometry.GetPointXOnLineFunction(lines.Line1.Values[ScanFunctionIndex.HsZ], y);

            v1.HsX = Geometry.GetPointXOnLineFunction(lines.Line2.Values[ScanFunctionIndex.HsX], y);
            v1.HsY = Geometry.GetPointXOnLineFunction(lines.Line2.Values[ScanFunctionIndex.HsY], y);
            v1.HsZ = Geometry.GetPointXOnLineFunction(lines.Line2.Values[ScanFunctionIndex.HsZ], y);
            
            PointD s = new PointD(v0.HsX , x0);
            PointD e = new PointD(v1.HsX , x1);
            InnerFX_HsX = new LineD(s, e, 0);

            s = new PointD(v0.HsY, x0);
            e = new PointD(v1.HsY, x1);
            InnerFX_HsY = new LineD(s, e, 0);

            s = new PointD(v0.HsZ, x0);
            e = new PointD(v1.HsZ, x1);
            InnerFX_HsZ = new LineD(s, e, 0);
            return;
        }

        /// <summary>
        /// Same as the Z step for red, green and blue, each read from its own edge function.
        /// </summary>
        protected void SetInnerScanYValue_C(PartLinesForScan lines, double y,double x0,double x1)
        {
            v0.CrR = Geometry.GetPointXOnLineFunction(lines.Line1.Values[ScanFunctionIndex.CrR], y);
            v0.CrG = Geometry.GetPointXOnLineFunction(lines.Line1.Values[ScanFunctionIndex.CrG], y);
            v0.CrB = Geometry.GetPointXOnLineFunction(lines.Line1.Values[ScanFunctionIndex.CrB], y);

            v1.CrR = Geometry.GetPointXOnLineFunction(lines.Line2.Values[ScanFunctionIndex.CrR], y);
            v1.CrG = Geometry.GetPointXOnLineFunction(lines.Line2.Values[ScanFunctionIndex.CrG], y);
            v1.CrB = Geometry.GetPointXOnLineFunction(lines.Line2.Values[ScanFunctionIndex.CrB], y);

            PointD s = new PointD(v0.CrR , x0);
            PointD e = new PointD(v1.CrR , x1);
            InnerFX_CrR = new LineD(s, e, 0);

            s = new PointD(v0.CrG, x0);
            e = new PointD(v1.CrG, x1);
            InnerFX_CrG = new LineD(s, e, 0);

            s = new PointD(v0.CrB, x0);
            e = new PointD(v1.CrB, x1);
            InnerFX_CrB = new LineD(s, e, 0);

            return;
        }

        /// <summary>
        /// Same as the Z step for the two texture coordinates.
        /// </summary>
        protected void SetInnerScanYValue_Tx(PartLinesForScan lines, double y,double x0,double x1)
        {
            v0.TxX = Geometry.GetPointXOnLineFunction(lines.Line1.Values[ScanFunctionIndex.TxX], y);
            v0.TxY = Geometry.GetPointXOnLineFunction(lines.Line1.Values[ScanFunctionIndex.TxY], y);
            v1.TxX = Geometry.GetPointXOnLineFunction(lines.Line2.Values[ScanFunctionIndex.TxX], y);
            v1.TxY = Geometry.GetPointXOnLineFunction(lines.Line2.Values[ScanFunctionIndex.TxY], y);

            PointD s = new PointD(v0.TxX , x0);
            PointD e = new PointD(v1.TxX , x1);
            InnerFX_TxX = new LineD(s, e, 0);

            s = new PointD(v0.TxY, x0);
            e = new PointD(v1.TxY, x1);
            InnerFX_TxY = new LineD(s, e, 0);

            return;
        }

        /// <summary>
        /// Start and end depth of the span go into the two objects passed to ChangeX.
        /// </summary>
        protected void SetScanXValue_Z(double x0, double x1)
        {
            _ValueForScan.Z = Geometry.GetPointXOnLineFunction(InnerFX_Z, x0);
            _ValueForScan2.Z = Geometry.GetPointXOnLineFunction(InnerFX_Z, x1);

            return;
        }

        protected void SetScanXValue_Hs(double x0, double x1)
        {
            // Convert.ToInt16 rounds halves to even and throws OverflowException for a result
            // outside the short range.
            _ValueForScan.Housen = new Housen(Convert.ToInt16(Geometry.GetPointXOnLineFunction(InnerFX_HsX, x0)),Convert.ToInt16(Geometry.GetPointXOnLineFunction(InnerFX_HsY, x0)),Convert.ToInt16(Geometry.GetPointXOnLineFunction(InnerFX_HsZ, x0)));
            _ValueForScan2.Housen = new Housen(Convert.ToInt16(Geometry.GetPointXOnLineFunction(InnerFX_HsX, x1)),Convert.ToInt16(Geometry.GetPointXOnLineFunction(InnerFX_HsY, x1)),Convert.ToInt16(Geometry.GetPointXOnLineFunction(InnerFX_HsZ, x1)));
            return;
        }

        protected void SetScanXValue_C(double x0, double x1)
        {
            // Color.FromArgb gives alpha 255 and throws ArgumentException for a component outside
            // 0 to 255; only Color changes here, and BColor keeps what SetBaseValue last wrote.
            _ValueForScan.Color = Color.FromArgb(Convert.ToInt32(Geometry.GetPointXOnLineFunction(InnerFX_CrR, x0)), Convert.ToInt32(Geometry.GetPointXOnLineFunction(InnerFX_CrG, x0)), Convert.ToInt32(Geometry.GetPointXOnLineFunction(InnerFX_CrB, x0)));
            _ValueForScan2.Color = Color.FromArgb(Convert.ToInt32(Geometry.GetPointXOnLineFunction(InnerFX_CrR, x1)), Convert.ToInt32(Geometry.GetPointXOnLineFunction(InnerFX_CrG, x1)), Convert.ToInt32(Geometry.GetPointXOnLineFunction(InnerFX_CrB, x1)));
            return;
        }

        protected void SetScanXValue_Tx(double x0, double x1)
        {
            // Texture coordinates stay as doubles, with no rounding.
            _ValueForScan.Texture = new PointD(Geometry.GetPointXOnLineFunction(InnerFX_TxX, x0), Geometry.GetPointXOnLineFunction(InnerFX_TxY, x0));
            _ValueForScan2.Texture = new PointD(Geometry.GetPointXOnLineFunction(InnerFX_TxX, x1), Geometry.GetPointXOnLineFunction(InnerFX_TxY, x1));
            return;
        }
    }
}
