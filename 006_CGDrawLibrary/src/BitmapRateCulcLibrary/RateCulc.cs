/*
 * Measures what share of a polygon's pixels fall at or below a brightness threshold taken from the
 * image itself, and paints those pixels magenta in a copy of the image. CulcRateOfExfoliation
 * copies the input and a second image into 24-bit bitmaps and locks them. It then drives a
 * BasePolyScanner over several polygons: the scanner calls changeY once per row and changeX once
 * per span, and _CulcState picks what changeX does with each pixel. Bands along each polygon edge
 * give the road level used as _Min, the polygon's histogram gives _Max, and a last scan counts the
 * pixels under a level between them. The state, histogram, counters and locked pointers are
 * instance fields shared by these scans, so one instance serves one calculation at a time and the
 * states must run in the order the method sets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using CGDrawLibrary;
using CGDrawLibrary.Scan;
using CGDrawLibrary.Optic;

namespace BitmapRateCulcLibrary
{
    /// <summary>
    /// After a call, Bmp holds the input copy with counted pixels painted and Bmp2 the copy of the
    /// second image; both stay owned by this instance until the next call or Dispose.
    /// </summary>
    public class RateCulc
    {
        /// <summary>
        /// Selects the per-span work in changeX; the _Yellow states use a yellow brightness
        /// measure, the others a white one.
        /// </summary>
        private enum EnCulcState
        {
            Non = 0,
            BaseTotal = 1,
            ObjectCulc = 2,
            CheckArea_Yellow = 3,
            BaseTotal_Yellow = 4,
            ObjectCulc_Yellow = 5
        }

        /// <summary>
        /// Non has no case in changeX, so spans are ignored while it is set.
        /// </summary>
        private EnCulcState _CulcState = EnCulcState.Non;

        /// <summary>
        /// _Min is the road level of the darkest band and _Max the upper histogram level; the
        /// ObjectCulc states place the threshold between them.
        /// </summary>
        private double _Min = 0;
        private double _Max = 0;


        /// <summary>
        /// Stretch factor for the yellow measure, set from the range found by CheckArea_Yellow: 245
        /// divided by that range, or 1 when the range is not positive, and capped at 4.
        /// </summary>
        private double _FkInArea = 0;

        private BasePolyScanner _Poly = null;

        /// <summary>
        /// _BmpData and _BmpPtr are valid only while the bits are locked inside
        /// CulcRateOfExfoliation; changeX reads the first byte of each pixel as r, then g and b.
        /// </summary>
        private Bitmap _Bmp = null;
        private BitmapData _BmpData = null;
        private IntPtr _BmpPtr = IntPtr.Zero;

        /// <summary>
        /// The histogram and range scans read this second bitmap, while the counting scans read and
        /// paint _Bmp.
        /// </summary>
        private Bitmap _Bmp2 = null;
        private BitmapData _BmpData2 = null;
        private IntPtr _BmpPtr2 = IntPtr.Zero;

        /// <summary>
        /// Byte offset of the current scan row, set by changeY before changeX handles the spans on
        /// that row.
        /// </summary>
        private int _BmpY = 0;

        private double _Rate = 0;
        /// <summary>
        /// _PxCountAll counts the pixels of the latest histogram scan and _PxCountObject the pixels
        /// under the threshold; their quotient is the returned rate.
        /// </summary>
        private int _PxCountAll = 0;
        private int _PxCountObject = 0;

        /// <summary>
        /// Chooses the yellow measure and the extra range scan on the next call.
        /// </summary>
        public bool IsYellow = false;

        /// <summary>
        /// Marked copy of the input from the last call, or null after Dispose.
        /// </summary>
        public Bitmap Bmp
        {
            get
            {
                return _Bmp;
            }
        }

        /// <summary>
        /// Unpainted copy of the second image from the last call, or null after Dispose.
        /// </summary>
        public Bitmap Bmp2
        {
            get
            {
                return _Bmp2;
            }
        }

        /// <summary>
        /// One bin per level from 0 to 255, filled by the BaseTotal states and read by the level
        /// helpers.
        /// </summary>
        private int[] _Histogram = new int[256];

        ////-----------


        private double _MinInArea = -1;
        /// <summary>
        /// A value of -1 in _MinInArea or _MaxInArea means unset; CheckArea_Yellow replaces it with
        /// the first lm it sees.
        /// </summary>
        private double _MaxInArea = -1;
        /// <summary>
        /// Highest raw channel value that CheckArea_Yellow sees in the polygon; it is compared with
        /// _MaxInArea to set bIsMaxVLow.
        /// </summary>
        private double _MaxVInArea = -1;

        ////-----------

        public double RateOfEvaluation = 0.5;

        //White
        /// <summary>
        /// ベース抽出と対象抽出で使用。　
        /// ::高いと反射が強く、低いと黄の道路部まで反応する。
        /// 　白い面での反射値に使用。
        /// </summary>
        public double WhiteDK = 1.05;

        /// <summary>
        /// ベース抽出と対象抽出で使用。　
        /// ::高いと反射が強く、低いと黄の道路部まで反応する。
        /// 　黄色時での反射値に使用。
        /// </summary>
        public double YellowDK = 1.14; //Yellow

        /// <summary>
        /// Fraction of the scanned pixel count that a bin must exceed to become _Max; with 20000
        /// pixels and 0.0005, a bin needs more than 10 pixels.
        /// </summary>
        public double RateSignificantArea = 0.0005;

        ////-----------

        public RateCulc()
        {
            // The scanner reports rows and spans through these callbacks, so all pixel work
            // happens in changeY and changeX.
            _Poly = new BasePolyScanner();
            _Poly.ChangeX = changeX;
            _Poly.ChangeY = changeY;
        }

        ~RateCulc()
        {
            // Frees the bitmaps if Dispose was not called.
            Dispose();
        }

        public void Dispose()
        {
            // Setting the fields to null lets Dispose, the finalizer and the next calculation run
            // this again without disposing the same bitmap twice.
            if( _Bmp != null ) { _Bmp.Dispose(); _Bmp=null;}
            if( _Bmp2 != null ) { _Bmp2.Dispose(); _Bmp2=null;}
        }


        /// <summary>
        /// Makes the second image from image itself with Opt.MtxaAverageRgb24 and argument 7, and
        /// frees it after the calculation; image must be a Bitmap for the cast to succeed.
        /// </summary>
        public double CulcRateOfExfoliation(Image image , Point[] points)
        {
            using (Image image2 = Opt.MtxaToBitMap(Opt.MtxaAverageRgb24(Opt.BitMapToMtxa((Bitmap)image), 7)))
            {
                return CulcRateOfExfoliation(image, image2, points);
            }
        }


        /// <summary>
        /// 画像から、テカり面積の比率を求めます。
        /// </summary>
        /// <param name="image"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public double CulcRateOfExfoliation(Image image , Image image2 ,Point[] points )
        {
            // Results of any earlier call are reset, so an early return gives 0.
            _Rate = 0;
            _PxCountAll = 0;
            _PxCountObject = 0;

            if( _Bmp != null ) { _Bmp.Dispose(); _Bmp=null;}
            if( _Bmp2 != null ) { _Bmp2.Dispose(); _Bmp2=null;}
            Graphics g = null; 
			Graphics g2 = null;
            BasePolyDataForScan poly = null ;
			try
			{

				// Drawing into a new 24bpp bitmap gives the three-bytes-per-pixel layout that
				// changeX relies on when it steps by i * 3.
				_Bmp = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
				g =  Graphics.FromImage(_Bmp);
				g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));

				_Bmp2 = new Bitmap(image2.Width, image2.Height, PixelFormat.Format24bppRgb);
				g2 = Graphics.FromImage(_Bmp2);
				g2.DrawImage(image2, new Rectangle(0, 0, image2.Width, image2.Height));

				try
				{

					// Both bitmaps stay locked for every scan below and are unlocked in the
					// finally block.
					_BmpData = _Bmp.LockBits(new Rectangle(0, 0, _Bmp.Width, _Bmp.Height),
											ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
					_BmpPtr = _BmpData.Scan0;

					_BmpData2 = _Bmp2.LockBits(new Rectangle(0, 0, _Bmp2.Width, _Bmp2.Height),
											ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
					_BmpPtr2 = _BmpData2.Scan0;

					bool bIsMaxVLow = false;
					// The yellow range scan must run first, because BaseTotal_Yellow and
					// ObjectCulc_Yellow read _MinInArea and _FkInArea.
					if (IsYellow)
					{
					    ////-----------
						_MinInArea = -1;
						_MaxInArea = -1;
						_MaxVInArea = 0;
					    poly = getPolyDataForScan( points );
					    _Poly.ScanData = poly;
					    _CulcState = EnCulcState.CheckArea_Yellow;
					    _Poly.Scan( 0,_Bmp.Width - 1, 0 , _Bmp.Height - 1 );

						// Example: an lm range from 20 to 118 gives 245 / 98 = 2.5, while a range
						// of 50 gives 4.9, which is capped at 4 below.
						double fWidth = _MaxInArea - _MinInArea;
						if (fWidth > 0)
						{
							_FkInArea = 245 / fWidth;
						}
						else
						{
							_FkInArea = 1;
						}
						// A raw maximum more than seven times the top of the lm range sets
						// bIsMaxVLow, which later keeps _Max at 224 or more.
						if (_MaxVInArea / _MaxInArea > 7)
						{
							bIsMaxVLow = true;
						}

						if( _FkInArea > 4 ) { _FkInArea = 4; }
					    ////-----------
				     
					    poly.Clear() ; poly.Dispose() ; poly=null;
					}
					// rt0 is 1/30 and rt1 is 3/30, so the factors fs and fe in getExtRoundPoly
					// become about 1.0333 and 1.1.
					double rt0 = 1d / 30d;
					double rt1 = rt0 + rt0 * 2d;
				    List<RoadPoly> polys = getExtRoundPoly(points,  rt0,   rt1);
					
					bool bIsLeft = false;
					bool bLMin = false; //LeftMin
					double minBandLevel = 0;
					double minBandRoadLevel = 0;
					if (IsYellow)
					{
						_CulcState = EnCulcState.BaseTotal_Yellow;
					}
					else
					{
						_CulcState = EnCulcState.BaseTotal;
					}

					bool bFirst = true;

					// Among the bands that contain pixels, keeps the lowest average level and that
					// band's road level; a band with an empty histogram is skipped.
					for (int pi = 0; pi < polys.Count; pi++)
					{
						// Each band starts from an empty histogram and count, so its average
						// covers that band alone.
						_PxCountAll = 0;
						clearHistogram();
						poly = getPolyDataForScan(polys[pi].Points);
						_Poly.ScanData = poly;
						_Poly.Scan(0, _Bmp.Width - 1, 0, _Bmp.Height - 1);

						double lv = getAverageLevel();

						bIsLeft = polys[pi].IsLeft;
						// getAverageLevel returns -1 for an empty band.
						if (lv > -1)
						{
							double rv = getRoadLevel(lv);

							if (bFirst)
							{
								minBandLevel = lv;
								minBandRoadLevel = rv;
								bLMin = bIsLeft;
								bFirst = false;
							}
							else
							{
								if (minBandLevel > lv)
								{
									bLMin = bIsLeft;
									minBandLevel = lv;
									minBandRoadLevel = rv;
								}
							}

						}

						poly.Clear();
						poly.Dispose();
					}

					// The polygon's own histogram is built next, and _PxCountAll from this scan
					// becomes the denominator of the rate.
					_PxCountAll = 0;
					clearHistogram();

					poly = getPolyDataForScan(points);
					_Poly.ScanData = poly;
					if (IsYellow)
					{
						_CulcState = EnCulcState.BaseTotal_Yellow;
					}
					else
					{
						_CulcState = EnCulcState.BaseTotal;
					}
					_Poly.Scan(0, _Bmp.Width - 1, 0, _Bmp.Height - 1);

					// The road level of the darkest band becomes the bottom of the range.
					_Min = minBandRoadLevel;
 
					if (IsYellow)
					{
						// Only bins from about 1.25 times the road level upward can set _Max; for
						// example, a road level of 40 lets bins 50 to 255 qualify.
						_Max = getMaxLineLevel(minBandRoadLevel * 1.25, RateSignificantArea);
						if (bIsMaxVLow)
						{
							if (_Max < 224) { _Max = 224; }
						}
					}
					else
					{
						_Max = getMaxLineLevel(minBandRoadLevel * 1.25, RateSignificantArea);
					}

					// Widens a narrow, dark range: _Min 60 with _Max 90 gives _Max 110, but _Max
					// 120 with _Min 100 stays, because 120 is not below 112.
					if (_Max - _Min < 50)
					{
						if( _Max < 112 )
						{
							_Max = _Min + 50;
						}
					}

					if (IsYellow)
					{
						_CulcState = EnCulcState.ObjectCulc_Yellow;
					}
					else
					{
						_CulcState = EnCulcState.ObjectCulc;
					}

					// In the ObjectCulc states this scan counts and paints the pixels at or below
					// the threshold.
					_Poly.Scan(0, _Bmp.Width - 1, 0, _Bmp.Height - 1);
				}
				finally
				{
					_Bmp.UnlockBits(_BmpData);
					_Bmp2.UnlockBits(_BmpData2);
				}

			}
			catch (Exception ex)
			{
				// A failure partway leaves the counts partial, so it is passed on instead of a rate.
				if( g != null ) { g.Dispose(); }
				if( g2 != null ) { g2.Dispose(); }
				throw;
			}

			// On success the Graphics objects are released here; the catch block above releases
			// them on failure.
			if( g != null ) { g.Dispose(); g=null;}
			if( g2 != null ) { g2.Dispose(); g2=null;}
            if (poly != null)
            {
                poly.Clear();
                poly.Dispose();
            }

            // An empty polygon scan returns 0 instead of dividing by zero.
            if (_PxCountAll < 1) { return _Rate; }


            // Example: 1200 marked pixels out of 20000 scanned gives 0.06.
            _Rate = (double)_PxCountObject / _PxCountAll;

            return _Rate;
        }

        /// <summary>
        /// Must run before every histogram scan, because the BaseTotal states only add to the bins.
        /// </summary>
        private void clearHistogram()
        {
            for( int i = 0 ; i < 256 ; i++ )
            {
                _Histogram[i] = 0;
            }
        }

        /// <summary>
        /// Quad along one polygon edge; IsLeft is true when the midpoint of its fe side has a
        /// smaller X than the midpoint of its fs side.
        /// </summary>
        private class RoadPoly
        {
            public Point[] Points;
            public bool IsLeft;
        }
        /// <summary>
        /// 中央道路部を取得します。
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private List<RoadPoly> getExtRoundPoly(Point[] points, double extRatioStart , double extRatioEnd )
        {
            // Returns one quad per vertex, built on the edge from that vertex to the next, with
            // the last edge closing back to the first vertex.
            List<RoadPoly> ret = new List<RoadPoly>();

			PointD[] pds = new PointD[points.Length];
			int i = 0;
			foreach (Point p in points)
			{
				pds[i] = new PointD(p.X, p.Y);
				i++;
			}

			// Both ends of each edge are moved with Geometry.GetExtendedPoint from the center pc,
			// using the factors fs and fe.
			PointD pc = Geometry.GetCenterP(pds);
			double fs = 1 + extRatioStart;
			double fe = 1 + extRatioEnd;
			PointD[] pds2 = new PointD[4];
			for (int i2 = 0; i2 < pds.Length; i2++)
			{
				PointD pd = pds[i2];
				PointD pd2;

				if (i2 + 1 < pds.Length)
				{
					pd2 = pds[i2 + 1];
				}
				else
				{
					pd2 = pds[0];
				}
				// Corners are ordered pd at fs, pd at fe, pd2 at fe, pd2 at fs, which traces the
				// quad's outline in turn.
				pds2[0] = Geometry.GetExtendedPoint(pc, pd, fs, 0);
				pds2[3] = Geometry.GetExtendedPoint(pc, pd2, fs, 0);

				pds2[1] = Geometry.GetExtendedPoint(pc, pd, fe, 0);
				pds2[2] = Geometry.GetExtendedPoint(pc, pd2, fe, 0);

				Point[] ps = new Point[4];
				for (int i3 = 0; i3 < 4; i3++)
				{
					PointD pd3 = pds2[i3];
					// Corners are rounded to whole pixels for the scanner.
					ps[i3] = new Point(Convert.ToInt32(pd3.X), Convert.ToInt32(pd3.Y));
				}

				PointD pp2 = Geometry.GetMiddleP(pds2[0], pds2[3]);
				PointD pp3 = Geometry.GetMiddleP(pds2[1], pds2[2]);
				RoadPoly rp = new RoadPoly();
				rp.Points = ps;
				if (pp3.X < pp2.X)
				{
					rp.IsLeft = true;
				}
				else
				{
					rp.IsLeft = false;
				}

				ret.Add(rp);
			}

			return ret;

        }

        /// <summary>
        /// Paint_Scanner用の点配列を取得します。
        /// (Painter_Scannerはms-barの問題で、正常に動かない。2013/07/11)
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private BasePolyDataForScan getPolyDataForScan(Point[] points)
        {
            // Points are passed to the scanner as 3D points with z = 0.
            PointD3D[] pd3ds = new PointD3D[points.Length];

			for (int i0 = 0; i0 < points.Length; i0++)
			{
				Point p = points[i0];
				pd3ds[i0] = new PointD3D(p.X, p.Y, 0);
			}

            return new BasePolyDataForScan(pd3ds , true);
        }

        /// <summary>
        /// 最大ラインを見つけます。
        /// </summary>
        /// <param name="minLev"></param>
        /// <param name="exAreaRatio"></param>
        /// <returns></returns>
        private double getMaxLineLevel(double minLev , double exAreaRatio )
        {
            // Walks the histogram down from 255 to round(minLev) and returns the first bin holding
            // more than _PxCountAll * exAreaRatio pixels, or 255 when no bin does.
            double ret = 255;
            int significantPxCount = Convert.ToInt32(_PxCountAll * exAreaRatio);
            int si = Convert.ToInt32(minLev) - 1;

            for (int i = 255; i > si; i--)
            {
                if (_Histogram[i] > significantPxCount)
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        private double getMinLineLevel(double maxLev, double exAreaRatio)
        {
            // Mirrors getMaxLineLevel: walks up from 0 to round(maxLev) and returns the first
            // significant bin, or 0.
            double ret = 0;
            int significantPxCount = Convert.ToInt32(_PxCountAll * exAreaRatio);
            int ei = Convert.ToInt32(maxLev) + 1;

            for (int i = 0; i < ei; i++)
            {
                if (_Histogram[i] > significantPxCount)
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 平均輝度を取得します。
        /// </summary>
        /// <returns></returns>
        private double getAverageLevel()
        {
            // Pixel-weighted mean bin; bins 10 and 20 holding 3 and 1 pixels give 12.5.
            double levelSum = 0;
            double pxCount = 0; //合計
            for (int i = 0; i < 256; i++)
            {
                pxCount += _Histogram[i] ;
                levelSum += _Histogram[i] * i;
            }
            if (pxCount < 1) { return -1; }

            return levelSum / pxCount;
        }

        /// <summary>
        /// 道路の明るさを求めます。
        /// ヒストグラムを参照し、最多輝度数の輝度値を求めます。
        /// </summary>
        /// <param name="avl"></param>
        /// <returns></returns>
        private double getRoadLevel(double avl)
        {
            // Returns the fullest bin strictly below round(avl); a tie keeps the lower bin because
            // the comparison is strict, and the result is 0 when all those bins are empty.
            double roadLevel = 0;

            int maxCount = 0;
            int ei = Convert.ToInt32(avl);
            for (int i = 0; i < ei; i++)
            {
                if( maxCount < _Histogram[i] )
                { 
                    maxCount = _Histogram[i] ;
                    roadLevel = i ;
                }
            }

            return roadLevel;
        }

        //---------------------------------
        //Painter_Scanner(ms-barの問題で、正常に動かない。2013/07/11)
        //===========================================================
        private void changeY(int y)
        {
            // This stride is also used for reads from _BmpPtr2, so image2 is expected to have the
            // same width as image.
            _BmpY = _BmpData.Stride * y;
        }

        private void changeX(int x0, int x1, ScanValue value0, ScanValue value1)
        {
            switch (_CulcState)
            {
                case EnCulcState.BaseTotal:
                {
                    // White measure on _Bmp2: the largest pairwise channel difference, divided by
                    // WhiteDK, is taken from every channel and the brightest channel is kept. For
                    // example, 200,180,100 gives dfm 100, then 95, leaving 105,85,5 and lm 105; a
                    // grey pixel with equal channels keeps its value.
                    for (int i = x0; i <= x1; i++)
                    {
                        int ppPos = i * 3 + _BmpY;
                        int r = Marshal.ReadByte(_BmpPtr2, ppPos);
                        int g = Marshal.ReadByte(_BmpPtr2, ppPos + 1);
                        int b = Marshal.ReadByte(_BmpPtr2, ppPos + 2);

                        int df1 = Math.Abs(r - g) ;
                        int df2 = Math.Abs(g - b) ;
                        int df3 = Math.Abs(b - r);
                        int dfm = Math.Max(df1, Math.Max(df2 , df3 ));
                        dfm = Convert.ToInt32(dfm / WhiteDK);

                        r -= dfm; g -= dfm; b -= dfm;
                        if (r < 0) { r = 0; }
                        if (g < 0) { g = 0; }
                        if (b < 0) { b = 0; }

                        int lm = r;
                        if (lm < g) { lm = g; }
                        if (lm < b) { lm = b; }

                        _Histogram[lm]++;
                        _PxCountAll++;
                    }

                    break;
                }
                case EnCulcState.ObjectCulc:
                {
                    // The threshold sits RateOfEvaluation of the way through _Min.._Max; _Min 40,
                    // _Max 200 and 0.5 give 119.5, so pixels with lm up to 119 are counted.
                    double lev = (_Max - _Min   + 1) * RateOfEvaluation + _Min - 1 ;
                    // Uses the same white measure as BaseTotal, but reads from and paints _Bmp.
                    for (int i = x0; i <= x1; i++)
                    {
                        int ppPos = i * 3 + _BmpY;
                        int r = Marshal.ReadByte(_BmpPtr, ppPos);
                        int g = Marshal.ReadByte(_BmpPtr, ppPos + 1);
                        int b = Marshal.ReadByte(_BmpPtr, ppPos + 2);

                        int df1 = Math.Abs(r - g);
                        int df2 = Math.Abs(g - b);
                        int df3 = Math.Abs(b - r);
                        int dfm = Math.Max(df1, Math.Max(df2, df3));
                        dfm = Convert.ToInt32(dfm / WhiteDK);

                        r -= dfm; g -= dfm; b -= dfm;
                        if (r < 0) { r = 0; }
                        if (g < 0) { g = 0; }
                        if (b < 0) { b = 0; }

                        int lm = r;
                        if (lm < g) { lm = g; }
                        if (lm < b) { lm = b; }

                        if (lm <= lev)
                        {
                            _PxCountObject++;

                            // Setting the first and third bytes to 0xff and the middle byte to
                            // 0x00 paints the pixel magenta, so Bmp shows which pixels were
                            // counted.
                            Marshal.WriteByte(_BmpPtr, ppPos, 0xff);
                            Marshal.WriteByte(_BmpPtr, ppPos + 1, 0x00);
                            Marshal.WriteByte(_BmpPtr, ppPos + 2, 0xff);
                        }
                    }
                    break;
                }
                //---------------------
                // 黄色時以下の処理
                //---------------------

                case EnCulcState.CheckArea_Yellow:
                {
                    // Records the lowest and highest yellow measure and the highest raw channel
                    // over the polygon in _Bmp2; nothing is added to the histogram or the counts
                    // here.
                    for (int i = x0; i <= x1; i++)
                    {
                        int ppPos = i * 3 + _BmpY;
                        int r = Marshal.ReadByte(_BmpPtr2, ppPos);
                        int g = Marshal.ReadByte(_BmpPtr2, ppPos + 1);
                        int b = Marshal.ReadByte(_BmpPtr2, ppPos + 2);
						if (_MaxVInArea < r)
						{
							_MaxVInArea = r ;
						}
						if (_MaxVInArea < g)
						{
							_MaxVInArea = g;
						}
						if (_MaxVInArea < b)
						{
							_MaxVInArea = b;
						}

                        // Yellow measure: r / YellowDK is taken from g and b, and the larger
                        // remainder, at least 0, becomes lm. For example, 100,150,200 gives sa 88
                        // (87.7 rounded), g 62, b 112 and lm 112.
                        int sa = Convert.ToInt32(r / YellowDK);
                        g -= sa; b -= sa;

                        int lm = b;
                        if (lm < g) { lm = g; }
                        if (lm < 0) { lm = 0; }

                        if (_MinInArea < 0 || _MinInArea > lm) { _MinInArea = lm; }
                        if (_MaxInArea < lm) { _MaxInArea = lm; }

                    }
                    break;
                }

                case EnCulcState.BaseTotal_Yellow:
                {
                    // Builds the histogram of the stretched yellow measure from _Bmp2 and counts
                    // every pixel scanned.
                    for (int i = x0; i <= x1; i++)
                    {
                        _PxCountAll++;

                        int ppPos = i * 3 + _BmpY;
                        int r = Marshal.ReadByte(_BmpPtr2, ppPos);
                        int g = Marshal.ReadByte(_BmpPtr2, ppPos + 1);
                        int b = Marshal.ReadByte(_BmpPtr2, ppPos + 2);

                        int sa = Convert.ToInt32(r / YellowDK);
                        g -= sa; b -= sa;

                        int lm = b;
                        if (lm < g) { lm = g; }
                        if (lm < 0) { lm = 0; }

                        // Stretches lm so the marking's own range spans about 245 bins, offset by
                        // 10 and clamped to a valid histogram index; for example _MinInArea 20,
                        // _FkInArea 2.5 and lm 60 give 125.
                        int sc = Convert.ToInt32((lm - _MinInArea + 10) * _FkInArea);
                        if (sc < 0) { sc = 0; }
                        if (sc > 255) { sc = 255; }

                        _Histogram[sc]++;

                    }

                    break;
                }
                case EnCulcState.ObjectCulc_Yellow:
                {
                    // Uses the same threshold as ObjectCulc, compared here with the stretched
                    // value sc, which stays a double instead of being rounded to a bin.
                    double lev = (_Max - _Min + 1) * RateOfEvaluation + _Min -1;

                    for (int i = x0; i <= x1; i++)
                    {
                        int ppPos = i * 3 + _BmpY;
                        int r = Marshal.ReadByte(_BmpPtr, ppPos);
                        int g = Marshal.ReadByte(_BmpPtr, ppPos + 1);
                        int b = Marshal.ReadByte(_BmpPtr, ppPos + 2);

                        int sa = Convert.ToInt32(r / YellowDK);
                        g -= sa; b -= sa;

                        int lm = b;
                        if (lm < g) { lm = g; }
                        if (lm < 0) { lm = 0; }

                        double sc = (lm - _MinInArea + 10) * _FkInArea;
                        if (sc < 0) { sc = 0; }
                        if (sc > 255) { sc = 255; }

                        if (sc  <= lev)
                        {
                            _PxCountObject++;

                            Marshal.WriteByte(_BmpPtr, ppPos, 0xff);
                            Marshal.WriteByte(_BmpPtr, ppPos + 1, 0x00);
                            Marshal.WriteByte(_BmpPtr, ppPos + 2, 0xff);
                        }
                    }

                    break;
                }
            }
        }
    }
}
