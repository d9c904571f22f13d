/*
 * Finds the two long edges of a white or yellow painted band in a bitmap and turns them into a
 * polygon clipped to the image border, plus two brightness-adjusted copies of the image.
 * GetLineBitmapInfo runs the whole chain: a brightness threshold from a histogram, a
 * colour-emphasised and colour-filtered mask, a dominant angle, the left and right outer edges
 * found in angle histograms, optional trimming by a crossing line, and a walk around the border to
 * collect polygon corners. GetBitmapForCheck and GetLinePointsForCheck each repeat one stage of
 * that chain on its own. The colour coordinates and the protractor dictionary are shared statics.
 * Several methods overwrite ThresholdBrightness on the colour coordinates, so each call changes
 * what the next call sees.
 */
using CGDrawLibrary;
using CGDrawLibrary.Optic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;


namespace Teldalia.TrafficLane.RateOfExfoliation
{
	/// <summary>
	/// Holds only static methods and static state. The instance constructor does nothing, so every
	/// caller shares the same colour settings and protractor dictionary.
	/// </summary>
	public class TrafficIdentifying
	{
		/// <summary>
		/// Built by Opt.MakeProtractors. It stays null until MakeDicProtractor runs or
		/// GetLineBitmapInfo first needs it, and every later angle histogram reuses it.
		/// </summary>
		public static Dictionary<int, ProtractorInfo> _DicProtractor;

		/// <summary>
		/// Reference colours with angle and saturation limits for the colour filters.
		/// ThresholdBrightness is replaced by half the detected threshold on each GetLineBitmapInfo
		/// or ConvertForIdentifyColor call, so the 16 set below holds only until then.
		/// </summary>
		public static ColorCoordInfo ColorInfo_White;
		public static ColorCoordInfo ColorInfo_Yellow;
		public static ColorCoordInfo ColorInfo_Red;

		public static double RectSize;
		/// <summary>
		/// Passed to Opt.MtxaAverageRgb24 to make the averaged second output bitmap in
		/// GetLineBitmapInfo and GetBitmapForCheck.
		/// </summary>
		public static int DxyForAverage;

		public TrafficIdentifying()
        {

        }

		/// <summary>
		/// Sets the defaults: white at (255,255,255), yellow at (220,150,70) and red at
		/// (220,20,50). The allowed angle shrinks from 90 for white to 70 for yellow and 20 for
		/// red, so red accepts the narrowest range.
		/// </summary>
		static TrafficIdentifying()
		{
			_DicProtractor = null;
			ColorInfo_White = null;
			ColorInfo_Yellow = null;
			ColorInfo_Red = null;

			RectSize = 100;
			DxyForAverage = 7;

			ColorInfo_White = new ColorCoordInfo();
			ColorInfo_White.SetColorPosition(255, 255, 255);
			ColorInfo_White.ThresholdAngleX2 = 90;
			ColorInfo_White.ThresholdBrightness = 16;
			ColorInfo_White.ThresholdSaturation = 20;
			ColorInfo_White.ThresholdMinSaturation = 20;
			ColorInfo_White.IsTuningThSaturationByBr = false;

			ColorInfo_Yellow = new ColorCoordInfo();
			ColorInfo_Yellow.SetColorPosition(220, 150, 70);
			ColorInfo_Yellow.ThresholdAngleX2 = 70;
			ColorInfo_Yellow.ThresholdBrightness = 16;
			ColorInfo_Yellow.ThresholdSaturation = 16;
			ColorInfo_Yellow.ThresholdMinSaturation = 8;
			ColorInfo_Yellow.IsTuningThSaturationByBr = false;

			ColorInfo_Red = new ColorCoordInfo();
			ColorInfo_Red.SetColorPosition(220, 20, 50);
			ColorInfo_Red.ThresholdAngleX2 = 20;
			ColorInfo_Red.ThresholdBrightness = 16;
			ColorInfo_Red.ThresholdSaturation = 15;
			ColorInfo_Red.ThresholdMinSaturation = 15;
			ColorInfo_Red.IsTuningThSaturationByBr = false;
		}


		/// <summary>
		/// Replaces the shared dictionary for all later calls. GetLineBitmapInfo builds one with
		/// (128, 128, 0, 180) only when none exists yet.
		/// </summary>
		public static void MakeDicProtractor(
			int w, int h, int startAngle, int count)
		{
			_DicProtractor = Opt.MakeProtractors(w, h, startAngle, count);
		}

		/// <summary>
		/// Returns false with all outputs null in three cases: no usable brightness threshold, no
		/// dominant line angle, or neither outer edge found. On true, resLines holds the left and
		/// right edges, resPoints the clipped polygon, and resBmp and resBmp2 the dimmed and
		/// averaged images.
		/// </summary>
		public static bool GetLineBitmapInfo(
			Bitmap bmp,
			IdentifyingColorModes mode,
			int angle,
			int delta,
			int minWidth,
			out Bitmap resBmp,
			out Bitmap resBmp2,
			out Point[] resPoints,
			out LineD[] resLines)
		{
			resBmp = null;
			resBmp2 = null;
			resPoints = null;
			resLines = null;
			// delLineMax and delLineMin are the +90 and -90 angle offsets for the two sides.
			// foviewMin and foviewForDouble widen the outer-edge search windows. exp2L and exp2R
			// are the negated exp1 offsets, which mirrors the two test quadrilaterals across the
			// edge.
			int nomalFilterDist = 40;
			int delDelOpt = 2;
			int widthMargin = 1;
			const byte furiMin1 = 1;
			double furiRatioLDetect = 0.35;
			const int foviewMin = 16;
			const int foviewForDouble = 4;
			int delLineMax = 90;
			int delLineMin = -90;
			int minLineX2 = 6;
			int minScope = -10;
			int maxScope = 72;
			double exp1L = -3;
			double exp1R = -23;
			double exp2L = -exp1L;
			double exp2R = -exp1R;
			var mtx = Opt.BitMapToMtxa(bmp);

			Mtxa mtxagray = null;
			// Makes a near-equal-weight grayscale image and subtracts its local average, so the
			// histogram reflects local contrast rather than overall brightness.
			Opt.MtxaRgbToGrayscale8(mtx, 0.334, 0.334, 0.332, ref mtxagray);
			Mtxa mtxaave = Opt.MtxaAverageEOneChannel8(mtxagray, 1);
			Mtxa mtxahist0 = Opt.GetHistogramOneChannel8(Opt.MtxaSubtract8(mtxagray, mtxaave, 0.5, 2));
			byte furiMin = 0;
			byte furiMinTemp = 0;
			StatisticsInfo info = null;
			Mtxa mtxahist = null;

			// Tries histograms smoothed with counts 4, 3, 2 and 1, then the raw one, and stops at
			// the first threshold strictly between 0 and 255. For example, if count 4 yields 0 and
			// count 3 yields 37, furiMin becomes 37.
			for (int count = 4; count > -1; count--)
			{
				if (count == 0)
				{
					mtxahist = mtxahist0;
				}
				else
				{
					mtxahist = Opt.GetAverageHistogram(mtxahist0, count);
				}
				info = Opt.GetStatisticsInfo(mtxahist, 0.004, 0.004);
				furiMin = Opt.getThresholdForMono_Existence(info, out furiMinTemp);

				if (furiMin > 0 && furiMin < 255) break;
			}

			// Every one of the five attempts gave 0 or at least 255.
			if (furiMin == 0 || furiMin > 254)
				return false;

			int minCount1 = 32;
			int minCount2 = 2;
			double minRatio = 0.002;
			// Yellow mode relaxes the minimum counts and raises the ratio for the colour-balance
			// estimate.
			if (mode == IdentifyingColorModes.Yellow)
			{
				minCount1 = 4;
				minCount2 = 2;
				minRatio = 0.05;
			}

			// mtx2 is used only at the end to build the returned bitmaps. Detection continues from
			// the emphasised mask below.
			var col = Opt.GetColorBalanceFromMtxaRgb24(mtx, true, minCount1, minCount2, minRatio);
			var mtx2 = Opt.ConvertMtxaRgb24ByColorBalance(mtx, col, 40);

			// getMtxaEmphasisTh overwrites furiMin through ref, so from here on furiMin is that
			// method's threshold. The value from the loop above has only served as the gate.
			Mtxa mtxasw = getMtxaEmphasisTh(mtx, mode, ref furiMin);

			// Mtxa dimension 0 is the height and dimension 1 is the width.
			int h = mtx.Length[0];
			int w = mtx.Length[1];
			Rectangle rect = new Rectangle(0, 0, w, h);

			// Integer halving into shared state: furiMin 40 gives 20 for all three colours.
			ColorInfo_White.ThresholdBrightness = furiMin / 2;
			ColorInfo_Yellow.ThresholdBrightness = furiMin / 2;
			ColorInfo_Red.ThresholdBrightness = furiMin / 2;

			Mtxa mtxaws = null;
			Opt.MtxaRgbToBrSaAx2(mtxasw, ref mtxaws);

			Mtxa mtxaout = null;

			// Only White and Yellow are handled. White filters with yellow as the extra
			// coordinate, and Yellow filters with red.
			switch (mode)
			{
				case IdentifyingColorModes.White:
					ColorCoordInfo[] filterCoords = new ColorCoordInfo[1];
					filterCoords[0] = ColorInfo_Yellow;
					Opt.MtxaRgbFilterByBrSaAx2(mtxasw, mtxaws, ColorInfo_White, filterCoords, rect, ref mtxaout);
					break;
				case IdentifyingColorModes.Yellow:
					filterCoords = new ColorCoordInfo[1];
					filterCoords[0] = ColorInfo_Red;
					Opt.MtxaRgbFilterByBrSaAx2(mtxasw, mtxaws, ColorInfo_Yellow, filterCoords, rect, ref mtxaout);
					break;
			}
			// From here mtxasw is the grayscale of the colour-filtered image. It feeds the angle
			// histograms and the pixel counts used in the crossing-line tests.
			mtxasw = Opt.MtxaRgbToGrayscale8_BT601(mtxaout);

			if (_DicProtractor == null)
			{
				MakeDicProtractor(128, 128, 0, 180);
			}

			// Angle histogram limited to angle plus or minus delta, using the 128-sized
			// protractors.
			Dictionary<int, Mtxa> dic0 = Opt.GetHistogramAngle_OneChannel8(mtxasw, _DicProtractor, 128, angle, delta);

			int minKey;
			int maxKey;

			// A negative result means no dominant line direction was found, and then no edges are
			// searched for. minKey and maxKey later bound the angle windows for the left and right
			// edges.
			int delOpt = Opt.SearchStrongLineAngle(dic0, out minKey,out maxKey);

			if (delOpt < 0) return false;

			// The two channels of mtxas0 are always passed as a pair to the normal filter and the
			// angle histograms.
			var mtxas0 = Opt.MtxaGray8ToNomalAngle8Light8(mtxasw, 1);
			// First pass: the two sides use fixed offsets of +90 and -90 with width 15, and give
			// the crossing-line candidates liL and liR.
			var swMtxasSideL0 = Opt.MtxaShrinkEOneChannel8_NormalFilter(mtxas0[0], mtxas0[1],
							delLineMax, nomalFilterDist, furiMin1);
			var swMtxasSideR0 = Opt.MtxaShrinkEOneChannel8_NormalFilter(mtxas0[0], mtxas0[1],
							delLineMin, nomalFilterDist, furiMin1);

			Mtxa mtxahistL1 = Opt.GetHistogramOneChannel8(swMtxasSideL0[1]);
			Mtxa mtxahistR1 = Opt.GetHistogramOneChannel8(swMtxasSideR0[1]);
			info = Opt.GetStatisticsInfo(mtxahistL1, 0.004, 0.004);
			// Threshold set 5% of the way up the histogram range. For example, min 10 and max 210
			// give 10 + 200 * 0.05 = 20.
			int lengthL = info.MaxValue - info.MinValue;
			byte furiMinL = (byte)(info.MinValue + lengthL * 0.05);

			info = Opt.GetStatisticsInfo(mtxahistR1, 0.004, 0.004);
			int lengthR = info.MaxValue - info.MinValue;
			byte furiMinR = (byte)(info.MinValue + lengthR * 0.05);

			Dictionary<int, Mtxa> dicL0 = Opt.GetHistogramAngle_NomalAngle8Light8(
				swMtxasSideL0[0], swMtxasSideL0[1],_DicProtractor,
				furiMinL,
				delLineMax, nomalFilterDist, 15);
			Dictionary<int, Mtxa> dicR0 = Opt.GetHistogramAngle_NomalAngle8Light8(
				swMtxasSideR0[0], swMtxasSideR0[1], _DicProtractor,
				furiMinR,
				delLineMin, nomalFilterDist, 15);

			int keyL, maxL, keyR, maxR;
			// Strongest lines with keys from -10 to 72. These are candidates for a line crossing
			// the band, not the band edges.
			LineInfo liL = Opt.SearchLineInfoMax(dicL0, minScope, maxScope,
				out keyL, out maxL);
			LineInfo liR = Opt.SearchLineInfoMax(dicR0, minScope, maxScope,
				out keyR, out maxR);

			// maxWidth is 3. With delOpt 30 the offsets are 118 and -58, two degrees inside the
			// perpendiculars.
			int maxWidth = delDelOpt + widthMargin;
			int delLineMax1 = delOpt + 90 - delDelOpt;
			int delLineMin1 = delOpt - 90 + delDelOpt;

			// The left side is filtered with delLineMin1 and the right side with delLineMax1, the
			// reverse of the first pass.
			var swMtxasSideL1 = Opt.MtxaShrinkEOneChannel8_NormalFilter(mtxas0[0], mtxas0[1],
							delLineMin1, nomalFilterDist, furiMin1);
			var swMtxasSideR1 = Opt.MtxaShrinkEOneChannel8_NormalFilter(mtxas0[0], mtxas0[1],
							delLineMax1, nomalFilterDist, furiMin1);

			Mtxa mtxahistL2 = Opt.GetHistogramOneChannel8(swMtxasSideL1[1]);

			Mtxa mtxahistR2 = Opt.GetHistogramOneChannel8(swMtxasSideR1[1]);

			info = Opt.GetStatisticsInfo(mtxahistL2, 0.004, 0.004);
			int lengthL2 = info.MaxValue - info.MinValue;
			byte furiMinL2 = (byte)(info.MinValue + lengthL2 * 0.05);

			info = Opt.GetStatisticsInfo(mtxahistR2, 0.004, 0.004);
			int lengthR2 = info.MaxValue - info.MinValue;
			byte furiMinR2 = (byte)(info.MinValue + lengthR2 * 0.05);

			Dictionary<int, Mtxa> dicL1 = Opt.GetHistogramAngle_NomalAngle8Light8(
				swMtxasSideL1[0], swMtxasSideL1[1], _DicProtractor,
				furiMinL2,
				delLineMin1, nomalFilterDist, maxWidth);
			Dictionary<int, Mtxa> dicR1 = Opt.GetHistogramAngle_NomalAngle8Light8(
				swMtxasSideR1[0], swMtxasSideR1[1], _DicProtractor,
				furiMinR2,
				delLineMax1, nomalFilterDist, maxWidth);
			int keyLOut, keyROut,maxLOut, maxROut;
			// Left window is [minKey-16, minKey+4] and right window is [maxKey-4, maxKey+16];
			// minKey 20 gives 4..24.
			LineInfo liOutL = Opt.SearchLineInfoMax(dicL1, minKey - foviewMin,
				minKey + foviewForDouble, out keyLOut, out maxLOut);
			LineInfo liOutR = Opt.SearchLineInfoMax(dicR1, maxKey - foviewForDouble,
				maxKey + foviewMin, out keyROut, out maxROut);

			// If maxLOut and maxROut differ by less than minWidth, the outer window limits widen
			// by 1 and then by 2. Each retry replaces the previous results, whatever it finds.
			if (Math.Abs(maxLOut - maxROut) < minWidth)
			{
				liOutL = Opt.SearchLineInfoMax(dicL1, minKey - foviewMin - 1,
				minKey + foviewForDouble, out keyLOut, out maxLOut);
				liOutR = Opt.SearchLineInfoMax(dicR1, maxKey - foviewForDouble,
					maxKey + foviewMin + 1, out keyROut, out maxROut);
			}
			if (Math.Abs(maxLOut - maxROut) < minWidth)
			{
				liOutL = Opt.SearchLineInfoMax(dicL1, minKey - foviewMin - 2,
					minKey + foviewForDouble, out keyLOut, out maxLOut);
				liOutR = Opt.SearchLineInfoMax(dicR1, maxKey - foviewForDouble,
					maxKey + foviewMin + 2, out keyROut, out maxROut);
			}

			if (liOutL == null && liOutR == null)
			{
				return false;
			}
			LineD lineDL = new LineD();
			LineD lineDR = new LineD();

			// Each edge is moved by the offset Geometry.Rotate gives for its key. The left side
			// uses -1.0 and the right side 1.0, and both end points move by the same vector.
			if (liOutL != null)
			{
				Geometry.Rotate(
					keyLOut, 0, -1.0, out double dboutLX, out double dboutLY);
				lineDL = new LineD(
					new PointD(liOutL.P1.X + dboutLX, liOutL.P1.Y + dboutLY),
					new PointD(liOutL.P2.X + dboutLX, liOutL.P2.Y + dboutLY), 1.0);
			}
			if (liOutR != null)
			{
				Geometry.Rotate(
					keyROut, 0, 1.0, out double dboutRX, out double dboutRY);
				lineDR = new LineD(
					new PointD(liOutR.P1.X + dboutRX, liOutR.P1.Y + dboutRY),
					new PointD(liOutR.P2.X + dboutRX, liOutR.P2.Y + dboutRY), 1.0);
			}
			List<PointD> pointDs = new List<PointD>();

			// A missing side stays a default LineD here. resLines keeps both lines even if the
			// border check below drops one from the polygon.
			resLines = new LineD[2] { lineDL, lineDR };

			// The inset rectangle of width-2 by height-2 runs top, right, bottom, left. Each
			// edge's P2 is the next edge's P1, which the corner logic below relies on.
			LineD[] bounds = new LineD[4];
			int resBmpWidth = bmp.Width - 2;
			int resBmpHeight = bmp.Height - 2;
			bounds[0] = new LineD(
				new PointD(0, 0), new PointD(resBmpWidth, 0), 1.0);
			bounds[1] = new LineD(
				new PointD(resBmpWidth, 0), new PointD(resBmpWidth, resBmpHeight), 1.0);
			bounds[2] = new LineD(
				new PointD(resBmpWidth, resBmpHeight), new PointD(0, resBmpHeight), 1.0);
			bounds[3] = new LineD(
				new PointD(0, resBmpHeight), new PointD(0, 0), 1.0);
			// Horizontal lines far above and below the image. They give the second point for
			// GetExtendedPoint: lineBar2 for the left candidate and lineBar1 for the right.
			LineD lineBar1 = new LineD(new PointD(0, -100), new PointD(resBmpWidth, -100), 1.0);
			LineD lineBar2 = new LineD(new PointD(0, 200), new PointD(resBmpWidth, 200), 1.0);

			double dblRectL = 0;
			bool isShowBitmapL = false;
			// The left candidate counts only if the mean Y of its ends is under 75. The right
			// candidate below needs a mean Y over 25.
			if (liL != null)
			{
				isShowBitmapL = (liL.P1.Y + liL.P2.Y) / 2 < 75;
			}

			if (isShowBitmapL)
			{
				liL.IsLine = false;
				// Angle gaps to both outer edges, also checked with a 180 shift. A gap of 10 or
				// less, for example keyL 100 against keyLOut 95, rejects the candidate as
				// near-parallel.
				int subL1 = Math.Min(Math.Abs(keyL - keyLOut), Math.Abs(keyL + 180 - keyLOut));
				int subL2 = Math.Min(Math.Abs(keyL - keyROut), Math.Abs(keyL + 180 - keyROut));
				if (Math.Min(subL1, subL2) > 10)
				{

					// Length is capped at 50 and must be at least 6. Count 30 with length 80 gives
					// 30 / 50 = 0.6, which passes the 0.35 test below.
					double ldist = liL.GetL();

					if (ldist > 50) ldist = 50;

					if (ldist >= minLineX2)
					{
						dblRectL = liL.Count / ldist;
					}
				}
			}



			double dblRectR = 0;
			bool isShowBitmapR = false;
			if (liR != null)
			{
				isShowBitmapR = (liR.P1.Y + liR.P2.Y) / 2 > 25;
			}
			if (isShowBitmapR)
			{
				// The right candidate is used only if the left one was not, or if the left one's
				// P1 is not below the right one's P1.
				if (!isShowBitmapL || liL == null || liL.P1.Y <= liR.P1.Y)
				{
					liR.IsLine = false;
					int subR1 = Math.Min(Math.Abs(keyR - keyLOut), Math.Abs(keyR - 180 - keyLOut));
					int subR2 = Math.Min(Math.Abs(keyR - keyROut), Math.Abs(keyR - 180 - keyROut));
					if (Math.Min(subR1, subR2) > 10)
					{

						double distR = liR.GetL();
						if (distR > 50) distR = 50;

						if (distR >= minLineX2)
						{
							dblRectR = liR.Count / distR;
						}
					}
				}
			}

			if (dblRectL > furiRatioLDetect)
			{
				double deltaLx, deltaLy;
				// The 1.5 shift changes sign depending on whether keyL is above 90.
				if (keyL > 90)
				{
					Geometry.Rotate(keyL, 0, -1.50, out deltaLx, out deltaLy);
				}
				else
				{
					Geometry.Rotate(keyL, 0, 1.50, out deltaLx, out deltaLy);
				}
				LineD lineDL2 = new LineD(
					new PointD(liL.P1.X + deltaLx, liL.P1.Y + deltaLy),
					new PointD(liL.P2.X + deltaLx, liL.P2.Y + deltaLy), 1.0);

				double intersectionLeft = 0;

				PointD lp1 = new PointD();
				PointD lp2 = new PointD();
				PointD bxp1 = new PointD();
				PointD bxp2 = new PointD();

				// Where the left edge meets the shifted crossing line gives intersectionLeft.
				// Offsets of -3 and -23 along the edge give the inner quadrilateral, and +3 and
				// +23 give the mirrored one.
				if (liOutL != null && Geometry.GetIntersectionOfLineFunctions(
					lineDL, lineDL2, out PointD pointDRL) &&
					Geometry.GetIntersectionOfLineFunctions(lineDL, lineBar2, out PointD pointDRBar2))
				{
					intersectionLeft = pointDRL.X;
					lp1 = Geometry.GetExtendedPoint(pointDRL, pointDRBar2, 0, exp1R);
					bxp1 = Geometry.GetExtendedPoint(pointDRL, pointDRBar2, 0, exp2R);
					lp2 = Geometry.GetExtendedPoint(pointDRL, pointDRBar2, 0, exp1L);
					bxp2 = Geometry.GetExtendedPoint(pointDRL, pointDRBar2, 0, exp2L);
				}

				// Without a right edge the crossing line's span is limited by the image width, and
				// without a left edge by 0.
				double intersectionRight = resBmpWidth;
				PointD bp1 = new PointD();
				PointD bp2 = new PointD();
				PointD bxbp1 = new PointD();
				PointD bxbp2 = new PointD();

				if (liOutR != null && Geometry.GetIntersectionOfLineFunctions(
					lineDR, lineDL2, out PointD pointDLL) &&
					Geometry.GetIntersectionOfLineFunctions(lineDR, lineBar2, out PointD pointDLBar2))
				{
					intersectionRight = pointDLL.X;

					bp1 = Geometry.GetExtendedPoint(pointDLL, pointDLBar2, 0, exp1R);
					bxbp1 = Geometry.GetExtendedPoint(pointDLL, pointDLBar2, 0, exp2R);
					bp2 = Geometry.GetExtendedPoint(pointDLL, pointDLBar2, 0, exp1L);
					bxbp2 = Geometry.GetExtendedPoint(pointDLL, pointDLBar2, 0, exp2L);
				}
				// Measures how much of the candidate's X span lies between the two edges and how
				// much lies outside. Span 10..90 against 20..200 gives 10 outside and 70 inside,
				// and 1 < 70 accepts it.
				double dbLeft = Math.Min(liL.P1.X, liL.P2.X);
				double dbRight = Math.Max(liL.P1.X, liL.P2.X);

				double dbDeltaOutOfR = 0;
				if (dbLeft < intersectionLeft)
				{
					dbDeltaOutOfR = intersectionLeft - dbLeft;
				}
				if (dbRight > intersectionRight)
				{
					dbDeltaOutOfR += dbRight - intersectionRight;
				}
				double dbDeltaOnR = 0;
				if (intersectionLeft <= dbRight && dbLeft <= intersectionRight)
				{
					double down = dbLeft;
					double up = dbRight;
					if (dbLeft < intersectionLeft)
					{
						down = intersectionLeft;
					}
					if (dbRight > intersectionRight)
					{
						up = intersectionRight;
					}
					dbDeltaOnR = up - down;
				}
				if (dbDeltaOnR > 0 && dbDeltaOutOfR * 0.1 < dbDeltaOnR)
				{
					liL.IsLine = true;
					Mtxa mtxa2 = null;
					// Fills each quadrilateral white on a blank bitmap as a mask and counts mask
					// pixels in mtxasw with Opt.CountPixcelOneChannel at 128.
					using (Bitmap b2 = new Bitmap(bmp.Width, bmp.Height,
						PixelFormat.Format24bppRgb))
					{
						using (Graphics g2 = Graphics.FromImage(b2))
						{
							PointF[] pointFs2 = new PointF[] {
								Geometry.ToPointF(lp2),Geometry.ToPointF(lp1),
								Geometry.ToPointF(bp1),Geometry.ToPointF(bp2)};
							g2.FillPolygon(Brushes.White, pointFs2);
							g2.Dispose();
							mtxa2 = Opt.BitMapToMtxa(b2);
						}
					}
					int cpl2 = Opt.CountPixcelOneChannel(mtxasw, mtxa2, 128);
					using (Bitmap b2 = new Bitmap(bmp.Width, bmp.Height,
						PixelFormat.Format24bppRgb))
					{
						using (Graphics g2 = Graphics.FromImage(b2))
						{
							PointF[] pointFs2 = new PointF[] {
								Geometry.ToPointF(bxp2),Geometry.ToPointF(bxp1),
								Geometry.ToPointF(bxbp1),Geometry.ToPointF(bxbp2)};
							g2.FillPolygon(Brushes.White, pointFs2);
							g2.Dispose();
							mtxa2 = Opt.BitMapToMtxa(b2);
						}
					}
					int cpl3 = Opt.CountPixcelOneChannel(mtxasw, mtxa2, 128);
					
					// A cpl3 of 0 makes the double division infinity or NaN, so the test fails and
					// the bounds stay unchanged.
					if ((double)cpl2 / cpl3 < 0.2)
					{
						// Cuts the polygon's top edge back to the crossing line between the left
						// and right borders. An intersection above y=0 is replaced by the top
						// corner, and the chain of border edges stays connected.
						if (Geometry.GetIntersectionOfLineFunctions(lineDL2, bounds[3], out PointD ls3)
							&& Geometry.GetIntersectionOfLineFunctions(lineDL2, bounds[1], out PointD ls4))
						{
							LineD lineOrg = bounds[0];
							if (ls3.Y < 0)
							{
								ls3.X = lineOrg.P1.X;
								ls3.Y = lineOrg.P1.Y;
							}
							if (ls4.Y < 0)
							{
								ls4.X = lineOrg.P2.X;
								ls4.Y = lineOrg.P2.Y;
							}
							bounds[0] = new LineD(ls3, ls4, 1.0);
							bounds[3] = new LineD(bounds[3].P1, ls3, 1.0);
							bounds[1] = new LineD(ls4, bounds[1].P2, 1.0);

						}
					}

				}




			}

			// Mirror of the left case for the right candidate. It uses lineBar1, reverses the
			// shift signs, and trims the bottom edge instead of the top.
			if (dblRectR > furiRatioLDetect)
			{
				double deltaRx, deltaRy;
				if (keyR > 90)
				{
					Geometry.Rotate(keyR, 0, 1.50, out deltaRx, out deltaRy);
				}
				else
				{
					Geometry.Rotate(keyR, 0, -1.50, out deltaRx, out deltaRy);
				}
				LineD lineDR2 = new LineD(
					new PointD(liR.P1.X + deltaRx, liR.P1.Y + deltaRy),
					new PointD(liR.P2.X + deltaRx, liR.P2.Y + deltaRy), 1.0);

				double intersectionLeft = 0;

				PointD lp1 = new PointD();
				PointD lp2 = new PointD();
				PointD bxp1 = new PointD();
				PointD bxp2 = new PointD();

				if (liOutL != null && Geometry.GetIntersectionOfLineFunctions(
					lineDL, lineDR2, out PointD pointDRL) &&
					Geometry.GetIntersectionOfLineFunctions(lineDL, lineBar1, out PointD pointDRBar1))
				{
					intersectionLeft = pointDRL.X;
					lp1 = Geometry.GetExtendedPoint(pointDRL, pointDRBar1, 0, exp1R);
					bxp1 = Geometry.GetExtendedPoint(pointDRL, pointDRBar1, 0, exp2R);
					lp2 = Geometry.GetExtendedPoint(pointDRL, pointDRBar1, 0, exp1L);
					bxp2 = Geometry.GetExtendedPoint(pointDRL, pointDRBar1, 0, exp2L);
				}

				double intersectionRight = resBmpWidth;
				PointD bp1 = new PointD();
				PointD bp2 = new PointD();
				PointD bxbp1 = new PointD();
				PointD bxbp2 = new PointD();

				if (liOutR != null && Geometry.GetIntersectionOfLineFunctions(
					lineDR, lineDR2, out PointD pointDLL) &&
					Geometry.GetIntersectionOfLineFunctions(lineDR, lineBar1, out PointD pointDLBar1))
				{
					intersectionRight = pointDLL.X;

					bp1 = Geometry.GetExtendedPoint(pointDLL, pointDLBar1, 0, exp1R);
					bxbp1 = Geometry.GetExtendedPoint(pointDLL, pointDLBar1, 0, exp2R);
					bp2 = Geometry.GetExtendedPoint(pointDLL, pointDLBar1, 0, exp1L);
					bxbp2 = Geometry.GetExtendedPoint(pointDLL, pointDLBar1, 0, exp2L);
				}
				double dbLeft = Math.Min(liR.P1.X, liR.P2.X);
				double dbRight = Math.Max(liR.P1.X, liR.P2.X);

				double dbDeltaOutOfR = 0;
				if (dbLeft < intersectionLeft)
				{
					dbDeltaOutOfR = intersectionLeft - dbLeft;
				}
				if (dbRight > intersectionRight)
				{
					dbDeltaOutOfR += dbRight - intersectionRight;
				}
				double dbDeltaOnR = 0;
				if (intersectionLeft <= dbRight && dbLeft <= intersectionRight)
				{
					double down = dbLeft;
					double up = dbRight;
					if (dbLeft < intersectionLeft)
					{
						down = intersectionLeft;
					}
					if (dbRight > intersectionRight)
					{
						up = intersectionRight;
					}
					dbDeltaOnR = up - down;
				}
				if (dbDeltaOnR > 0 && dbDeltaOutOfR * 0.1 < dbDeltaOnR)
				{
					liR.IsLine = true;
					Mtxa mtxa2 = null;
					using (Bitmap b2 = new Bitmap(bmp.Width, bmp.Height,
						PixelFormat.Format24bppRgb))
					{
						using (Graphics g2 = Graphics.FromImage(b2))
						{
							PointF[] pointFs2 = new PointF[] {
								Geometry.ToPointF(lp2),Geometry.ToPointF(lp1),
								Geometry.ToPointF(bp1),Geometry.ToPointF(bp2)};
							g2.FillPolygon(Brushes.White, pointFs2);
							g2.Dispose();
							mtxa2 = Opt.BitMapToMtxa(b2);
						}
					}
					int cpl2 = Opt.CountPixcelOneChannel(mtxasw, mtxa2, 128);
					using (Bitmap b2 = new Bitmap(bmp.Width, bmp.Height,
						PixelFormat.Format24bppRgb))
					{
						using (Graphics g2 = Graphics.FromImage(b2))
						{
							PointF[] pointFs2 = new PointF[] {
								Geometry.ToPointF(bxp2),Geometry.ToPointF(bxp1),
								Geometry.ToPointF(bxbp1),Geometry.ToPointF(bxbp2)};
							g2.FillPolygon(Brushes.White, pointFs2);
							g2.Dispose();
							mtxa2 = Opt.BitMapToMtxa(b2);
						}
					}
					int cpl3 = Opt.CountPixcelOneChannel(mtxasw, mtxa2, 128);
					if ((double)cpl2 / cpl3 < 0.2)
					{
						if (Geometry.GetIntersectionOfLineFunctions(lineDR2, bounds[3], out PointD ls3)
							&& Geometry.GetIntersectionOfLineFunctions(lineDR2, bounds[1], out PointD ls4))
						{
							// Intersections below the bottom edge are pulled back to its corners.
							// The new bottom edge then runs from ls4 to ls3, keeping the border
							// direction.
							LineD lineOrg = bounds[2];
							if (ls3.Y > lineOrg.P2.Y)
							{
								ls3.X = lineOrg.P2.X;
								ls3.Y = lineOrg.P2.Y;
							}
							if (ls4.Y > lineOrg.P1.Y)
							{
								ls4.X = lineOrg.P1.X;
								ls4.Y = lineOrg.P1.Y;
							}

							bounds[2] = new LineD(ls4, ls3, 1.0);
							bounds[3] = new LineD(ls3, bounds[3].P2, 1.0);
							bounds[1] = new LineD(bounds[1].P1, ls4, 1.0);

						}
					}

				}



			}


			int[] sides = new int[4];

			// For delOpt under 90 the walk starts at the left border (left, top, right, bottom);
			// otherwise it starts at the top. The first loop visits sides[0..1] and the second
			// sides[2..3].
			if (delOpt < 90)
			{
				sides[0] = 3;
				sides[1] = 0;
				sides[2] = 1;
				sides[3] = 2;
			}
			else
			{
				sides[0] = 0;
				sides[1] = 1;
				sides[2] = 2;
				sides[3] = 3;
			}

			bool blL = false;

			// An edge that crosses no border within the border segment is dropped, and the corners
			// of that side are used instead.
			if (liOutL != null)
			{
				foreach (var item in bounds)
				{
					if (Geometry.GetIntersectionOfLineFunctions(
						lineDL, item, out PointD itL) && item.IsOnLine(itL))
					{
						blL = true;
						break;
					}
				}

				if (!blL) liOutL = null;
			}
			bool blR = false;

			if (liOutR != null)
			{
				foreach (var item in bounds)
				{
					if (Geometry.GetIntersectionOfLineFunctions(
						lineDR, item, out PointD itR) && item.IsOnLine(itR))
					{
						blR = true;

						break;
					}
				}

				if (!blR) liOutR = null;
			}

			// sidesOut records the side where the left edge was last placed. If the right edge
			// hits a different side, that side's P1 corner is added first so the polygon follows
			// the border around the corner.
			int sidesOut = -1;

			for (int i = 0; i < 2; i++)
			{
				int side = sides[i];
				LineD target = bounds[side];
				if (liOutL == null)
				{
					if (i < 1)
					{
						pointDs.Add(target.P1);
						sidesOut = side;
					}
					if (i > 2 && sidesOut != side)
					{
						pointDs.Add(target.P2);
					}
				}
				else
				{
					if (Geometry.GetIntersectionOfLineFunctions(lineDL, target, out PointD pointDL) &&
						target.IsOnLine(pointDL))
					{
						pointDs.Add(pointDL);
						sidesOut = side;
					}
				}

				if (liOutR == null)
				{
					if (i < 1 && sidesOut == sides[0])
					{
						pointDs.Add(target.P2);
					}
					if (i > 0)
					{
						pointDs.Add(target.P2);
					}
				}
				else
				{
					if (Geometry.GetIntersectionOfLineFunctions(
						lineDR, target, out PointD pointDR) &&
						target.IsOnLine(pointDR))
					{
						if (sidesOut > -1 && sidesOut != side)
						{
							pointDs.Add(target.P1);
						}
						pointDs.Add(pointDR);
					}
				}

			}

			// The second half of the walk, with the right edge placed first and the left edge
			// second.
			sidesOut = -1;
			for (int i = 2; i < 4; i++)
			{
				int side = sides[i];
				LineD target = bounds[side];
				if (liOutR == null)
				{
					if (i < 3)
					{
						pointDs.Add(target.P1);
						sidesOut = side;
					}
				}
				else
				{

					if (Geometry.GetIntersectionOfLineFunctions(
						lineDR, target, out PointD pointDR) &&
						target.IsOnLine(pointDR))
					{
						pointDs.Add(pointDR);
						sidesOut = side;
					}
				}

				if (liOutL == null)
				{
					if (i < 3 && sidesOut == sides[2])
					{
						pointDs.Add(target.P2);
					}
					if (i > 2)
					{
						pointDs.Add(target.P2);
					}
				}

				if (Geometry.GetIntersectionOfLineFunctions(
					lineDL, target, out PointD pointDL) &&
					target.IsOnLine(pointDL))
				{
					if (sidesOut > -1 && sidesOut != side)
					{
						pointDs.Add(target.P1);
					}
					pointDs.Add(pointDL);
				}
			}

			// Dimming brightens the image more when the threshold is low. For example, with furiMin 0
			// the coefficient is 128 / (128 / 1.55) = 1.55, and with furiMin 127 it is about 0.778.
			// Integer division happens before the division by 1.55.
			double coef1 = 128.0 / ((furiMin + 128) / 1.55);
			// The returned images come from the colour-balanced original, not from the filtered
			// mask.
			var mtxaout2 = Opt.Mtxa3ChannelDimming(mtx2, coef1);
			resBmp = Opt.MtxaToBitMap(mtxaout2);
			var mtxaave2 = Opt.MtxaAverageRgb24(mtxaout2, DxyForAverage);
			resBmp2 = Opt.MtxaToBitMap(mtxaave2);

			// Coordinates are truncated toward zero and shifted by 1, so a point at 0 on the inset
			// border lands on pixel 1.
			resPoints = new Point[pointDs.Count];
			int i2 = 0;
			foreach (var item in pointDs)
			{
				resPoints[i2] = new Point(
					(int)(item.X + 1),
					(int)(item.Y + 1));
				i2++;
			}

			return true;
		}


		/// <summary>
		/// Repeats the threshold search of GetLineBitmapInfo and always fills both outputs. On
		/// failure it returns false with the undimmed colour-balanced image. Otherwise it dims by
		/// coef, for example thvalue 40 gives 128 / (168 / 1.55), about 1.18.
		/// </summary>
		public static bool GetBitmapForCheck(
			Bitmap bmp,
    IdentifyingColorModes mode,
			out Bitmap resBmp,
			out Bitmap resBmp2)
		{
			resBmp = null;
			resBmp2 = null;
			var mtx = Opt.BitMapToMtxa(bmp);

			Mtxa mtxagray = null;
			Opt.MtxaRgbToGrayscale8(mtx, 0.334, 0.334, 0.332, ref mtxagray);
			Mtxa mtxaave = Opt.MtxaAverageEOneChannel8(mtxagray, 1);
			Mtxa mtxahist0 = Opt.GetHistogramOneChannel8(Opt.MtxaSubtract8(mtxagray, mtxaave, 0.5, 2));
			byte thvalue = 0;
			byte thvalue2 = 0;
			Mtxa mtxahist = null;

			for (int count = 4; count > -1; count--)
			{
				if (count == 0)
				{
					mtxahist = mtxahist0;
				}
				else
				{
					mtxahist = Opt.GetAverageHistogram(mtxahist0, count);
				}
				var info = Opt.GetStatisticsInfo(mtxahist, 0.004, 0.004);
				thvalue = Opt.getThresholdForMono_Existence(info, out thvalue2);
				if (thvalue > 0 && thvalue < 255) break;
			}

			int minCount1 = 32;
			int minCount2 = 2;
			double minRatio = 0.002;
			if (mode == IdentifyingColorModes.Yellow)
			{
				minCount1 = 4;
				minCount2 = 2;
				minRatio = 0.05;
			}

			var col = Opt.GetColorBalanceFromMtxaRgb24(mtx, true, minCount1, minCount2, minRatio);
			var mtx2 = Opt.ConvertMtxaRgb24ByColorBalance(mtx, col, 40);

			if (thvalue == 0 || thvalue > 254)
			{
				resBmp = Opt.MtxaToBitMap(mtx2);
				var mtxaave1 = Opt.MtxaAverageRgb24(mtx2, DxyForAverage);
				resBmp2 = Opt.MtxaToBitMap(mtxaave1);
				return false;
			}
			else
			{
				double coef = 128.0 / ((thvalue + 128) / 1.55);

				var mtxaout2 = Opt.Mtxa3ChannelDimming(mtx2, coef);

				resBmp = Opt.MtxaToBitMap(mtxaout2);
				var mtxaave2 = Opt.MtxaAverageRgb24(mtxaout2, DxyForAverage);
				resBmp2 = Opt.MtxaToBitMap(mtxaave2);

				return true;
			}
		}

		/// <summary>
		/// Repeats the polygon walk of GetLineBitmapInfo for two given lines and an image size,
		/// without crossing-line trimming, and always returns true. It also returns each line cut
		/// to its border intersections. Output points are truncated without the +1 shift.
		/// </summary>
		public static bool GetLinePointsForCheck(
			LineD lineDL,
			LineD lineDR,
			int width,
			int height,
			out Point[] resPoints,
			out LineD resLineDL,
			out LineD resLineDR)
		{
			resPoints = null;
			resLineDL = lineDL;
			resLineDR = lineDR;

			List<PointD> pointDs = new List<PointD>();
			LineD[] bounds = new LineD[4];
			int resBmpWidth = width - 2;
			int resBmpHeight = height - 2;
			bounds[0] = new LineD(
				new PointD(0, 0), new PointD(resBmpWidth, 0), 1.0);
			bounds[1] = new LineD(
				new PointD(resBmpWidth, 0), new PointD(resBmpWidth, resBmpHeight), 1.0);
			bounds[2] = new LineD(
				new PointD(resBmpWidth, resBmpHeight), new PointD(0, resBmpHeight), 1.0);
			bounds[3] = new LineD(
				new PointD(0, resBmpHeight), new PointD(0, 0), 1.0);

			int[] sides = new int[4];
			// Atan2 in degrees, from -180 to 180, stands in for delOpt. A line from (0,0) to
			// (10,10) gives 45 and selects the left-first order.
			double angle = Math.Atan2(
				lineDL.P2.Y - lineDL.P1.Y, lineDL.P2.X - lineDL.P1.X) * 180.0 / Math.PI;
			if (angle < 90)
			{
				sides[0] = 3;
				sides[1] = 0;
				sides[2] = 1;
				sides[3] = 2;
			}
			else
			{
				sides[0] = 0;
				sides[1] = 1;
				sides[2] = 2;
				sides[3] = 3;
			}

			// Instead of nulling a line, blL and blR flag whether it meets any border segment.
			bool blL = false;
			foreach (var item in bounds)
			{
				if (Geometry.GetIntersectionOfLineFunctions(
					lineDL, item, out PointD itL) && item.IsOnLine(itL))
				{
					blL = true;
					break;
				}
			}

			bool blR = false;

			foreach (var item in bounds)
			{
				if (Geometry.GetIntersectionOfLineFunctions(
					lineDR, item, out PointD itR) && item.IsOnLine(itR))
				{
					blR = true;

					break;
				}
			}

			int sidesOut = -1;
			// Start as the input line's end points. The first loop replaces index 0 and the second
			// loop index 1 with border intersections when found.
			PointD[] pointDsL = new PointD[2];
			PointD[] pointDsR = new PointD[2];

			pointDsL[0] = lineDL.P1;
			pointDsL[1] = lineDL.P2;
			pointDsR[0] = lineDR.P1;
			pointDsR[1] = lineDR.P2;

			for (int i = 0; i < 2; i++)
			{
				int side = sides[i];
				LineD target = bounds[side];
				if (!blL)
				{
					if (i < 1)
					{
						pointDs.Add(target.P1);
						sidesOut = side;
					}
					if (i > 2 && sidesOut != side)
					{
						pointDs.Add(target.P2);
					}
				}
				else
				{
					if (Geometry.GetIntersectionOfLineFunctions(lineDL, target, out PointD pointDL) &&
						target.IsOnLine(pointDL))
					{
						pointDs.Add(pointDL);
						sidesOut = side;
						pointDsL[0] = pointDL;
					}
				}

				if (!blR)
				{
					if (i < 1 && sidesOut == sides[0])
					{
						pointDs.Add(target.P2);
					}
					if (i > 0)
					{
						pointDs.Add(target.P2);
					}
				}
				else
				{
					if (Geometry.GetIntersectionOfLineFunctions(
						lineDR, target, out PointD pointDR) &&
						target.IsOnLine(pointDR))
					{
						if (sidesOut > -1 && sidesOut != side)
						{
							pointDs.Add(target.P1);
						}
						pointDs.Add(pointDR);
						pointDsR[0] = pointDR;
					}
				}

			}

			sidesOut = -1;
			for (int i = 2; i < 4; i++)
			{
				int side = sides[i];
				LineD target = bounds[side];
				if (!blR)
				{
					if (i < 3)
					{
						pointDs.Add(target.P1);
						sidesOut = side;
					}
				}
				else
				{

					if (Geometry.GetIntersectionOfLineFunctions(
						lineDR, target, out PointD pointDR) &&
						target.IsOnLine(pointDR))
					{
						pointDs.Add(pointDR);
						sidesOut = side;
						pointDsR[1] = pointDR;
					}
				}

				if (!blL)
				{
					if (i < 3 && sidesOut == sides[2])
					{
						pointDs.Add(target.P2);
					}
					if (i > 2)
					{
						pointDs.Add(target.P2);
					}
				}

				if (Geometry.GetIntersectionOfLineFunctions(
					lineDL, target, out PointD pointDL) &&
					target.IsOnLine(pointDL))
				{
					if (sidesOut > -1 && sidesOut != side)
					{
						pointDs.Add(target.P1);
					}
					pointDs.Add(pointDL);
					pointDsL[1] = pointDL;
				}
			}

			resLineDL = new LineD(pointDsL[0], pointDsL[1], 1.0);
			resLineDR = new LineD(pointDsR[0], pointDsR[1], 1.0);

			resPoints = new Point[pointDs.Count];
			int i2 = 0;
			foreach (var item in pointDs)
			{
				resPoints[i2] = new Point(
					((int)item.X),
					((int)item.Y));
				i2++;
			}

			return true;
		}


		/// <summary>
		/// Colour-balances with its own limits and emphasises against a 48-wide average. It then
		/// searches for a threshold on smoothed histograms with counts from 80 down to 0, and dims
		/// with that threshold and th2. thvalue keeps the last attempt's result even if every
		/// attempt failed.
		/// </summary>
		static Mtxa getMtxaEmphasisTh(Mtxa mtx, IdentifyingColorModes mode, ref byte thvalue)
		{
			thvalue = 16;
			int minCount1 = 16;
			int minCount2 = 7;
			double minRatio = 0.002;
			if (mode == IdentifyingColorModes.Yellow)
			{
				minCount1 = 8;
				minCount2 = 3;
				minRatio = 0;
			}

			var col = Opt.GetColorBalanceFromMtxaRgb24(mtx, true, minCount1, minCount2, minRatio);
			var mtx2 = Opt.ConvertMtxaRgb24ByColorBalance(mtx, col, 40);
			var mtxave = Opt.MtxaAverageRgb24(mtx2, 48);
			var swmtx = Opt.MtxaEmphasis24(mtx2, mtxave, 5.75, 0.375, 8);

			Mtxa mtxagray = null;
			Opt.MtxaRgbToGrayscale8(swmtx, 0.334, 0.334, 0.332, ref mtxagray);

			Mtxa mtxahist0 = Opt.GetHistogramOneChannel8(mtxagray);
			byte thvalueSub = 0;
			StatisticsInfo info = null;
			Mtxa mtxahist = null;
			thvalue = 0;
			for (int count = 80; count > -1; count--)
			{
				if (count == 0)
				{
					mtxahist = mtxahist0;
				}
				else
				{
					mtxahist = Opt.GetAverageHistogram(mtxahist0, count);
				}
				info = Opt.GetStatisticsInfo(mtxahist, 0.004, 0.004);
				thvalue = Opt.getThresholdForMono_Existence(info, out thvalueSub);

				if (thvalue > 0 && thvalue < 255) break;
			}
			// th2 is the range divided by 2.2, or by 2.5 for yellow. A range of 20 to 240 gives
			// 100, or 88 for yellow.
			var th2 = (byte)((info.MaxValue - info.MinValue) / 2.2);
			if (mode == IdentifyingColorModes.Yellow)
			{
				th2 = (byte)((info.MaxValue - info.MinValue) / 2.5);
			}

			return Opt.Mtxa3ChannelDimming(swmtx, thvalue, th2);

		}

		/// <summary>
		/// Estimates the balance only from the rectangle spanning 10%..90% of the width and
		/// 55%..95% of the height. w=200 and h=100 give (20,55,160,40). The converted image goes to
		/// mtxaout and the balance colour is returned.
		/// </summary>
		public static Color AdjustColorBalance(Mtxa mtxa, ref Mtxa mtxaout)
		{
			int h = mtxa.Length[0];
			int w = mtxa.Length[1];
			Rectangle rect = new Rectangle(
				(int)(w * 0.1), (int)(h * 0.55),
				(int)(w * 0.8), (int)(h * 0.4));
			var col = Opt.GetColorBalanceFromMtxaRgb24(mtxa, rect, true, 32, 2, 0.001);


			Opt.ConvertMtxaRgb24ByColorBalance(mtxa, col, 40, ref mtxaout);
			return col;
		}

		/// <summary>
		/// Clears a reused histogram buffer, then builds BT601 grayscale and histogram over rect.
		/// It runs the same smoothing counts 4..0 as GetLineBitmapInfo and returns the last result,
		/// which may be 0 or 255 when every attempt fails.
		/// </summary>
		public static byte GetThresholdBrightnessForLine(Mtxa mtxa, Rectangle rect, ref Mtxa mtxagray, ref Mtxa mtxaHist)
		{
			if (mtxaHist != null)
			{
				mtxaHist.ClearData();
			}
			Opt.MtxaRgbToGrayscale8_BT601(mtxa, rect, ref mtxagray);
			Opt.GetHistogramOneChannel8(mtxagray, rect, ref mtxaHist);

			byte thvalue = 0;
			byte thvalueSub = 0;
			Mtxa mtxahist = null;
			for (int count = 4; count > -1; count--)
			{
				if (count == 0)
				{
					mtxahist = mtxaHist;
				}
				else
				{
					mtxahist = Opt.GetAverageHistogram(mtxaHist, count);
				}
				var info = Opt.GetStatisticsInfo(mtxahist, 0.004, 0.004);
				thvalue = Opt.getThresholdForMono_Existence(info, out thvalueSub);
				if (thvalue > 0 && thvalue < 255) break;
			}

			return thvalue;

		}
		public static void ConvertForIdentifyColor(Mtxa mtxa,
			byte thresholdB, Rectangle rect, IdentifyingColorModes[] modes,
			ref Mtxa[] mtxasws, ref Mtxa[] mtxaout)
		{
			// An output array shorter than modes is replaced. A longer one is kept, and its extra
			// entries are left untouched.
			int c = modes.Length;

			if (mtxaout != null && c > mtxaout.Length)
			{
				mtxaout = null;
			}
			if (mtxaout == null)
			{
				mtxaout = new Mtxa[c];
			}

			// Overwrites the shared brightness thresholds with thresholdB / 2. This also affects
			// later GetLineBitmapInfo colour filtering until it resets them.
			ColorInfo_White.ThresholdBrightness = thresholdB / 2;
			ColorInfo_Yellow.ThresholdBrightness = thresholdB / 2;
			ColorInfo_Red.ThresholdBrightness = thresholdB / 2;

			Mtxa mtxaws = null;
			Opt.MtxaRgbToBrSaAx2(mtxa, rect, ref mtxaws);

			for (int i = 0; i < c; i++)
			{
				// Each reused entry is cleared first. A mode other than White or Yellow leaves its
				// entry cleared and unfilled.
				if (mtxaout[i] != null)
				{
					mtxaout[i].ClearData();
				}
				switch (modes[i])
				{
					case IdentifyingColorModes.White:
						ColorCoordInfo[] filterCoords = new ColorCoordInfo[1];
						filterCoords[0] = ColorInfo_Yellow;
						Opt.MtxaRgbFilterByBrSaAx2(mtxa, mtxaws, ColorInfo_White, rect, ref mtxaout[i]);
						break;
					case IdentifyingColorModes.Yellow:
						filterCoords = new ColorCoordInfo[1];
						filterCoords[0] = ColorInfo_Red;
						Opt.MtxaRgbFilterByBrSaAx2(mtxa, mtxaws, ColorInfo_Yellow, rect, ref mtxaout[i]);
						break;
				}
			}
		}



	}
}
