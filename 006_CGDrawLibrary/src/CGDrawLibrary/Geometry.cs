/*
 * Static geometry helpers for the drawing library, working on PointD, PointD3D, LineD and
 * System.Drawing values. The low-level helpers are degree and radian rotations, distances and
 * squared distances (GetL, GetLL), midpoints, Atan2 angles, and evaluation of a LineD in its K/B
 * form. The higher-level methods build on them. The intersection, perpendicular and nearest-line
 * queries filter results from GetIntersectionOfLineFunctions or GetPerpendicular with
 * LineD.IsOnLine, then order them by squared distance. GetDividedPoints and DivideLines cut
 * segments and polylines at fixed lengths through GetExtendedPoint, and the Bézier methods
 * subdivide control points in place in one array. The thick-line methods combine segment normals,
 * GetAngleEnP2L miter directions and bevel or miter-limit rules. No state is shared: every member
 * is static and works only on its arguments, and many report failure through a bool result with
 * default out values.
 */
namespace CGDrawLibrary
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;

	/// <summary>
	/// 幾何学用処理クラス
	/// </summary>
	public class Geometry
	{
		/// <summary>
		/// 点(X1,Y1)を原点中心に指定角度回転した座標を求める
		/// </summary>
		/// <param name="Angle">角度[°]（マイナスは左回り）</param>
		/// <param name="x1">X1</param>
		/// <param name="y1">Y1</param>
		/// <param name="x2">回転後のX2</param>
		/// <param name="y2">回転後のY2</param>
		public static void Rotate(double Angle, double x1, double y1, out double x2, out double y2)
		{
			try
			{
				x2 = x1;
				y2 = y1;

				// Degrees are converted to radians and the standard rotation matrix is applied
				// about the origin; with Y pointing up, a positive Angle turns counterclockwise.
				// Example: Angle 90 and (1,0) give cos 90° ≈ 6.1e-17, so x2 ≈ 0 and y2 = 1;
				// results carry this floating error rather than exact zeros.
				double t = (Angle * Math.PI) / 180;
				double cos = Math.Cos(t);
				double sin = Math.Sin(t);
				x2 = (cos * x1) - (sin * y1);
				y2 = (sin * x1) + (cos * y1);
			}
			finally
			{
			}
		}

		/// <summary>
		/// 点(X1,Y1)を原点中心に指定角度回転した座標を求める
		/// （ディスプレイ系では反転した値で計算しているので逆回転にしなければならない）
		/// </summary>
		/// <param name="Angle">角度（マイナスは左回り）</param>
		/// <param name="x1">X1</param>
		/// <param name="y1">Y1</param>
		/// <param name="x2">回転後のX2</param>
		/// <param name="y2">回転後のY2</param>
		public static void Rotate_Dash(double Angle, double x1, double y1, out double x2, out double y2)
		{
			try
			{
				x2 = x1;
				y2 = y1;

				// The angle is negated before the same rotation as Rotate, so on a screen whose Y
				// axis points down the visible turn matches what Rotate gives in Y-up coordinates.
				// Example: Angle 90 and (1,0) give (≈0, -1).
				double t = (-Angle * Math.PI) / 180;
				double cos = Math.Cos(t);
				double sin = Math.Sin(t);
				x2 = (cos * x1) - (sin * y1);
				y2 = (sin * x1) + (cos * y1);
			}
			finally
			{
			}
		}

		/// <summary>
		/// 点(X1,Y1)を点（Xo、Yo）指定角度回転した座標を求める
		/// </summary>
		/// <param name="Angle">角度[°]（マイナスは左回り)</param>
		/// <param name="Xo">Xo</param>
		/// <param name="Yo">Yo</param>
		/// <param name="X1">X1</param>
		/// <param name="Y1">Y1</param>		 
		/// <param name="X2">回転後のX2</param>
		/// <param name="Y2">回転後のY2</param>
		public static void Rotate_Oxy(double Angle, double Xo, double Yo,
			double X1, double Y1, out double X2, out double Y2)
		{
			try
			{
				// Translate so the pivot is the origin, rotate with Rotate, translate back.
				// Example: pivot (1,1), point (2,1), Angle 90: offset (1,0) becomes (≈0,1), giving
				// (≈1,2).
				double D_X1 = X1 - Xo;                  //原点オフセット量算出
				double D_Y1 = Y1 - Yo;
				double D_X2, D_Y2;
				Rotate(Angle, D_X1, D_Y1, out D_X2, out D_Y2);//回転計算
				X2 = D_X2 + Xo;                       //原点戻し
				Y2 = D_Y2 + Yo;
			}
			finally
			{
			}
		}

		/// <summary>
		/// 点(X1,Y1)を点（Xo、Yo）指定角度回転した座標を求める
		/// （ディスプレイ系では反転した値で計算しているので逆回転にしなければならない）
		/// </summary>
		/// <param name="Angle">角度[°]（マイナスは左回り)</param>
		/// <param name="Xo">Xo</param>
		/// <param name="Yo">Yo</param>
		/// <param name="X1">X1</param>
		/// <param name="Y1">Y1</param>		 
		/// <param name="X2">回転後のX2</param>
		/// <param name="Y2">回転後のY2</param>
		public static void Rotate_Dash_Oxy(double Angle, double Xo, double Yo,
			double X1, double Y1, out double X2, out double Y2)
		{
			try
			{
				// Same translate, rotate, translate steps, but through Rotate_Dash, so the turn is
				// reversed: pivot (1,1), point (2,1), Angle 90 give (≈1,0).
				double D_X1 = X1 - Xo;					//原点オフセット量算出
				double D_Y1 = Y1 - Yo;
				double D_X2, D_Y2;
				Rotate_Dash(Angle, D_X1, D_Y1, out D_X2, out D_Y2);//回転計算
				X2 = D_X2 + Xo;   //原点戻し
				Y2 = D_Y2 + Yo;
			}
			finally
			{
			}
		}

		/// <summary>
		/// 点Pnを点Poを中心に指定角度回転した座標を求める
		/// </summary>
		/// <param name="Angle">角度(°)（ラジアンではない））</param>
		/// <param name="Po">中心点</param>
		/// <param name="Pn">回転するポイント</param>
		public static PointD Rotate_Oxy(double Angle, PointD Po, PointD Pn)
		{
			// pRes starts as PointD.Empty and both coordinates are overwritten; the steps match
			// the out-parameter Rotate_Oxy, applied to the fields of Po and Pn.
			PointD pRes = PointD.Empty;

			try
			{
				double D_X1 = Pn.X - Po.X;
				double D_Y1 = Pn.Y - Po.Y;
				double D_X2, D_Y2;

				Rotate(Angle, D_X1, D_Y1, out D_X2, out D_Y2);
				pRes.X = D_X2 + Po.X;
				pRes.Y = D_Y2 + Po.Y;
			}
			finally
			{
			}

			return pRes;
		}

		/// <summary>
		/// 点Pnを点Poを中心に指定角度回転した座標を求める
		/// （ディスプレイ系では反転した値で計算しているので逆回転にしなければならない）
		/// </summary>
		/// <param name="Angle">角度(°)（ラジアンではない）</param>
		/// <param name="Po">中心点</param>
		/// <param name="Pn">回転するポイント</param>
		public static PointD Rotate_Dash_Oxy(double Angle, PointD Po, PointD Pn)
		{
			// Point form of Rotate_Dash_Oxy, with the same reversed turn as the out-parameter
			// version.
			PointD pRes = PointD.Empty;

			try
			{
				double D_X1 = Pn.X - Po.X;
				double D_Y1 = Pn.Y - Po.Y;
				double D_X2, D_Y2;

				Rotate_Dash(Angle, D_X1, D_Y1, out D_X2, out D_Y2);
				pRes.X = D_X2 + Po.X;
				pRes.Y = D_Y2 + Po.Y;
			}
			finally
			{
			}

			return pRes;
		}

		/// <summary>
		/// 線を回転する
		/// </summary>
		/// <param name="angle">回転角度</param>
		/// <param name="line">回転する線</param>
		/// <returns>回転した線</returns>
		public static LineD RotateLine(double angle, LineD line)
		{
			LineD resLine = new LineD();

			try
			{
				// The line turns about its own midpoint, so its centre stays fixed and its length
				// is unchanged; the width is carried over to the new line.
				PointD mp = GetMiddleP(line.P1, line.P2);
				PointD p1 = Rotate_Oxy(angle, mp, line.P1);
				PointD p2 = Rotate_Oxy(angle, mp, line.P2);
				resLine.SetLine(p1, p2, line.Width);
			}
			finally
			{
			}

			return resLine;
		}

		/// <summary>
		/// 四角形を回転させる
		/// </summary>
		/// <param name="x">中心の線からの相対位置</param>
		/// <param name="y">中心の線からの相対位置</param>
		/// <param name="width">幅</param>
		/// <param name="height">高さ</param>
		/// <param name="Po">中心点</param>
		/// <param name="angle">回転角度</param>
		/// <returns>ポイント表現</returns>
		public static Rectangle RotateBox(double x, double y, double width, double height, PointD Po, double angle)
		{
			Rectangle rect = Rectangle.Empty;

			try
			{
				// The four corners are listed in order around the box starting at (x, y); each is
				// rotated about Po and folded into running min/max bounds.
				PointD[] ps = new PointD[4];
				ps[0] = new PointD(x, y);
				ps[1] = new PointD(x + width, y);
				ps[2] = new PointD(x + width, y + height);
				ps[3] = new PointD(x, y + height);
				double l = 0;
				double t = 0;
				double r = 0;
				double b = 0;

				for (int i = 0; i < 4; i++)
				{
					ps[i] = Rotate_Oxy(angle, Po, ps[i]);
					// The first rotated corner seeds all four bounds, so no sentinel values are
					// needed.
					if (i == 0)
					{
						l = ps[i].X;
						t = ps[i].Y;
						r = ps[i].X;
						b = ps[i].Y;
					}
					else
					{
						if (l > ps[i].X)
						{
							l = ps[i].X;
						}

						if (t > ps[i].Y)
						{
							t = ps[i].Y;
						}

						if (r < ps[i].X)
						{
							r = ps[i].X;
						}

						if (b < ps[i].Y)
						{
							b = ps[i].Y;
						}
					}
				}

				// Left and top are rounded by Convert.ToInt32 (to nearest, halves to even), and
				// width and height are rounded from the unrounded differences. Example: box
				// (0,0,10,10) about (0,0) by 90 degrees has corners (0,0), (≈0,10), (-10,10),
				// (-10,≈0), giving Rectangle(-10, 0, 10, 10). Values outside the int range make
				// Convert.ToInt32 throw, and nothing here catches it.
				rect = new Rectangle(
					Convert.ToInt32(l),
					Convert.ToInt32(t),
					Convert.ToInt32(r - l),
					Convert.ToInt32(b - t)
					);
			}
			finally
			{
			}

			return rect;
		}

		/// <summary>
		/// 点を回転させる
		/// </summary>
		/// <param name="rad">回転角度[rad]</param>
		/// <param name="pdxy">回転する点</param>
		/// <returns>回転した点</returns>
		public static PointD3D RotatePoint(double rad, PointD3D pdxy)
		{
			// Unlike the degree-based Rotate, rad is already in radians; only X and Y turn about
			// the Z axis and Z is passed through. Example: rad = π/2 moves (1,0,5) to (≈0,1,5).
			double cos = Math.Cos(rad);
			double sin = Math.Sin(rad);

			return new PointD3D(
				(cos * pdxy.X) - (sin * pdxy.Y),
				(sin * pdxy.X) + (cos * pdxy.Y),
				pdxy.Z
				);
		}

		/// <summary>
		/// 点を回転させる
		/// </summary>
		/// <param name="rad">回転角度[rad]</param>
		/// <param name="pdxy">回転する点の配列</param>
		/// <returns>回転した点の配列</returns>
		public static PointD3D[] RotatePoint(double rad, PointD3D[] pdxy)
		{
			// cos and sin are computed once for the whole array, and the results go into a new
			// array of the same length, so pdxy keeps its contents. A null array throws at
			// pdxy.Length.
			double cos = Math.Cos(rad);
			double sin = Math.Sin(rad);

			PointD3D[] resP = new PointD3D[pdxy.Length];

			for (int i = 0; i < pdxy.Length; i++)
			{
				double X = pdxy[i].X;
				double Y = pdxy[i].Y;
				resP[i] = new PointD3D(
					(cos * X) - (sin * Y),
					(sin * X) + (cos * Y),
					pdxy[i].Z
					);
			}

			return resP;
		}

		/// <summary>
		/// ArcTanを求める
		/// </summary>
		/// <param name="DX">原点から見たX値</param>
		/// <param name="DY">原点から見たY値</param>
		/// <returns>ラジアンATan値</returns>
		public static double GetArcTan(double DX, double DY)
		{
			double ret = 0;

			try
			{
				// Math.Atan2 takes Y first, so this method's X-first parameters are swapped when
				// passed on. The result lies in [-π, π], and (0,0) gives 0. Callers such as
				// GetAngleEnP2L pass other coordinate combinations to obtain the angle of a
				// rotated direction.
				ret = Math.Atan2(DY, DX);
			}
			finally
			{
			}

			return ret;
		}

		/// <summary>
		/// 2点の距離を求める
		/// </summary>
		/// <param name="p1">P1</param>
		/// <param name="p2">P2</param>
		/// <returns>double型距離</returns>
		public static double GetL(PointD p1, PointD p2)
		{
			Double L = 0;

			try
			{
				double dx = p2.X - p1.X;
				double dy = p2.Y - p1.Y;
				// Euclidean distance; example: (0,0) to (3,4) gives 5.
				L = Math.Sqrt((dx * dx) + (dy * dy));
			}
			finally
			{
			}

			return L;
		}

		/// <summary>
		/// 3D用２点の距離を求める
		/// </summary>
		/// <param name="p1">P1</param>
		/// <param name="p2">P2</param>
		/// <returns>double型距離</returns>
		public static double GetL(PointD3D p1, PointD3D p2)
		{
			Double L = 0;

			try
			{
				double dx = p2.X - p1.X;
				double dy = p2.Y - p1.Y;
				double dz = p2.Z - p1.Z;
				// Same as the 2D distance with the Z difference added under the root.
				L = Math.Sqrt((dx * dx) + (dy * dy) + (dz * dz));
			}
			finally
			{
			}

			return L;
		}

		/// <summary>
		/// 2点の距離を2乗した値を求める
		/// </summary>
		/// <param name="p1">P1</param>
		/// <param name="p2">P2</param>
		/// <returns>P1とP2の距離の2乗[double]</returns>
		public static double GetLL(PointD p1, PointD p2)
		{
			double ret = 0;

			try
			{
				double dx = p2.X - p1.X;
				double dy = p2.Y - p1.Y;
				// Skipping the square root keeps the same ordering as the true distance, which is
				// all the sorting and nearest-point methods here need when they compare GetLL
				// values.
				ret = (dx * dx) + (dy * dy);
			}
			finally
			{
			}

			return ret;
		}

		/// <summary>
		/// 2点の距離を2乗した値を求める
		/// </summary>
		/// <param name="p1">P1</param>
		/// <param name="p2">P2</param>
		/// <returns>P1とP2の距離の2乗[double]</returns>
		public static double GetLL(PointD3D p1, PointD3D p2)
		{
			double ret = 0;

			try
			{
				double dx = p2.X - p1.X;
				double dy = p2.Y - p1.Y;
				double dz = p2.Z - p1.Z;
				ret = (dx * dx) + (dy * dy) + (dz * dz);
			}
			finally
			{
			}

			return ret;
		}

		/// <summary>
		/// PmとPを結ぶ線と
		/// PとPpを結ぶ線の
		/// 交角を求める
		/// </summary>
		/// <param name="pm">Pm</param>
		/// <param name="p">p</param>
		/// <param name="pp">Pp</param>
		/// <returns>nodeの交角</returns>
		public static double GetAngleEnP2L(
			PointD pm,
			PointD p,
			PointD pp)
		{
			Double r = 0;

			try
			{
				Double dx;
				Double angle1;
				Double angle2;

				// Each segment angle is Atan2(dx, -dy) of its direction, which is the angle of
				// that direction turned by +90 degrees: its normal on the left in Y-up axes.
				dx = p.X - pm.X;
				angle1 = Geometry.GetArcTan(
					-p.Y + pm.Y,
					dx);

				dx = pp.X - p.X;
				angle2 = Geometry.GetArcTan(
					-pp.Y + p.Y,
					dx);

				// The two unit normals are added and the angle of their sum is returned, which is
				// the direction halfway between them, the miter direction at p. Example: pm (0,0),
				// p (1,0), pp (1,1) give normals at π/2 and π, a sum of (-1,1) and a result of
				// 3π/4. If the path doubles back, the normals cancel and Atan2(0,0) gives 0.
				double cx = Math.Cos(angle1);
				double cy = Math.Sin(angle1);
				double kx = Math.Cos(angle2);
				double ky = Math.Sin(angle2);
				double qx = cx + kx;
				double qy = cy + ky;
				r = Geometry.GetArcTan(qx, qy);
			}
			finally
			{
			}

			return r;
		}

		/// <summary>
		/// PmとPを結ぶ線とPとPpを結ぶ線の角度差を求める
		/// </summary>
		/// <param name="pm">線の始点</param>
		/// <param name="p">線の中間Pt(nodeになる)</param>
		/// <param name="pp">線の終点</param>
		/// <returns>角度</returns>
		public static double GetAngleP2L(PointD pm, PointD p, PointD pp)
		{
			Double r = 0;

			try
			{
				// Both angles are measured at p, toward pm and toward pp, and are subtracted
				// without wrapping, so r can lie anywhere in (-2π, 2π). Example: pm (1,0), p
				// (0,0), pp (0,1) give 0 and π/2, so r = π/2; swapping pm and pp gives -π/2.
				Double dx = pm.X - p.X;
				Double angle1 = CGDrawLibrary.Geometry.GetArcTan(
					dx,
					pm.Y - p.Y);

				dx = pp.X - p.X;
				Double angle2 = CGDrawLibrary.Geometry.GetArcTan(
					dx,
					pp.Y - p.Y);
				r = angle2 - angle1;
			}
			finally
			{
			}

			return r;
		}

		/// <summary>
		/// nがminとmaxを含む範囲にあるかどうか
		/// </summary>
		/// <param name="n">判定する値</param>
		/// <param name="min">最小</param>
		/// <param name="max">最大</param>
		/// <returns>範囲内かどうか</returns>
		public static bool IsInMinAndMax(double n, double min, double max)
		{
			bool rv = false;

			// Both ends are inclusive; if min is greater than max, no n qualifies.
			if (min <= n && n <= max)
			{
				rv = true;
			}

			return rv;
		}

		/// <summary>
		/// p1とp2の中点を求める
		/// </summary>
		/// <param name="p1">p1</param>
		/// <param name="p2">p2</param>
		/// <returns>中点のPoint</returns>
		public static PointD GetMiddleP(PointD p1, PointD p2)
		{
			PointD r = PointD.Empty;

			try
			{
				// Plain coordinate average; the Bézier subdivision below is built entirely from
				// these midpoints.
				r.X = (p1.X + p2.X) / 2;
				r.Y = (p1.Y + p2.Y) / 2;
			}
			finally
			{
			}

			return r;
		}

		/// <summary>
		/// p1とp2の中点を求める
		/// </summary>
		/// <param name="p1">p1</param>
		/// <param name="p2">p2</param>
		/// <returns>中点のPoint</returns>
		public static PointD3D GetMiddleP(PointD3D p1, PointD3D p2)
		{
			PointD3D r = new PointD3D();

			try
			{
				r.X = (p1.X + p2.X) / 2;
				r.Y = (p1.Y + p2.Y) / 2;
				r.Z = (p1.Z + p2.Z) / 2;
			}
			finally
			{
			}

			return r;
		}

		/// <summary>
		/// p1とp2の中点を求める
		/// </summary>
		/// <param name="p1">p1</param>
		/// <param name="p2">p2</param>
		/// <param name="ratio">割合</param>
		/// <returns>中点のPoint</returns>
		public static PointD GetMiddleP(
			PointD p1, PointD p2, double ratio)
		{
			PointD r = PointD.Empty;

			try
			{
				// ratio interpolates linearly from p1 (0) to p2 (1), and values outside 0..1
				// extrapolate along the same line. Example: (0,0), (10,20) and ratio 0.25 give
				// (2.5,5).
				double l2 = p2.X - p1.X;
				double h2 = p2.Y - p1.Y;

				r.X = p1.X + l2 * ratio;
				r.Y = p1.Y + h2 * ratio;
			}
			finally
			{
			}

			return r;
		}

		/// <summary>
		/// ポイント配列の重心を求める
		/// </summary>
		/// <param name="points">ポイント配列</param>
		/// <returns>重心</returns>
		public static PointD GetCenterP(PointD[] points)
		{
			PointD r = PointD.Empty;

			try
			{
				// A null or empty array returns PointD.Empty instead of throwing or dividing by
				// zero.
				if (points == null)
				{
					return r;
				}

				if (points.Length == 0)
				{
					return r;
				}

				// The result is the plain mean of the vertices, not the area centroid of a
				// polygon, so repeated or densely spaced points pull it toward themselves.
				PointD p = PointD.Empty;

				foreach (PointD pp in points)
				{
					p.X += pp.X;
					p.Y += pp.Y;
				}

				r.X = p.X / points.Length;
				r.Y = p.Y / points.Length;
			}
			finally
			{
			}

			return r;
		}

		/// <summary>
		/// ポイント配列を基準からの距離関係でソートする
		/// </summary>
		/// <param name="points">ポイント配列</param>
		/// <param name="basePoint">基準ポイント</param>
		/// <returns>ソートされたポイント配列</returns>
		public static PointD[] SortPoints(PointD[] points, PointD basePoint)
		{
			int[] indx = null;

			// Delegates to the overload below and discards its index array.
			return SortPoints(points, basePoint, out indx);
		}

		/// <summary>
		/// ポイント配列を基準からの距離関係でソートする
		/// </summary>
		/// <param name="points">ポイント配列</param>
		/// <param name="basePoint">基準ポイント</param>
		/// <param name="index">ソートされたポイントのインデックス</param>
		/// <returns>ソートされたポイント配列</returns>
		public static PointD[] SortPoints(
			PointD[] points,
			PointD basePoint,
			out int[] index)
		{
			PointD[] rps = null;
			// rps and index both stay null for a null or empty input.
			index = null;

			try
			{
				if (points == null)
				{
					return rps;
				}

				if (points.Length == 0)
				{
					return rps;
				}

				int num = points.Length;
				int lastIdx = num - 1;
				PointD sp = PointD.Empty;
				double l = 0;
				int idx = 0;

				rps = new PointD[num];
				index = new int[num];

				// Squared distances are stored beside a copy of the points and an identity index
				// array. All three are swapped together so they stay aligned, and the input array
				// keeps its order.
				double[] ls = new double[num];
				for (int i = 0; i < num; i++)
				{
					rps[i] = points[i];
					ls[i] = GetLL(basePoint, points[i]);
					index[i] = i;
				}

				// Each pass i compares position i with every later position and swaps whenever the
				// later one is closer, leaving the closest remaining point at i; this takes O(n²)
				// comparisons. index[k] ends as the original position of the k-th result. Example:
				// distances [9, 1, 4] come out as positions 1, 2, 0.
				for (int i = 0; i < lastIdx; i++)
				{
					for (int n = i + 1; n < num; n++)
					{
						if (ls[i] > ls[n])
						{
							l = ls[i];
							ls[i] = ls[n];
							ls[n] = l;
							sp = rps[i];
							rps[i] = rps[n];
							rps[n] = sp;
							idx = index[i];
							index[i] = index[n];
							index[n] = idx;
						}
					}
				}
			}
			finally
			{
			}

			return rps;
		}

		/// <summary>
		/// ポイント配列を基準からの距離関係でソートする
		/// </summary>
		/// <param name="points">ポイント配列</param>
		/// <param name="basePoint">基準ポイント</param>
		/// <returns>ソートされたポイント配列</returns>
		public static PointD3D[] SortPoints(PointD3D[] points, PointD3D basePoint)
		{
			int[] indx = null;

			return SortPoints(points, basePoint, out indx);
		}

		/// <summary>
		/// ポイント配列を基準からの距離関係でソートする
		/// </summary>
		/// <param name="points">ポイント配列</param>
		/// <param name="basePoint">基準ポイント</param>
		/// <param name="index">ソートされたポイントのインデックス</param>
		/// <returns>ソートされたポイント配列</returns>
		public static PointD3D[] SortPoints(
			PointD3D[] points,
			PointD3D basePoint,
			out int[] index)
		{
			PointD3D[] rps = null;
			index = null;

			try
			{
				if (points == null)
				{
					return rps;
				}

				if (points.Length == 0)
				{
					return rps;
				}

				// Same exchange sort as the PointD overload, with the squared distance including
				// Z.
				int num = points.Length;
				int lastIdx = num - 1;
				PointD3D sp = (PointD3D)PointD.Empty;
				double l = 0;
				int idx = 0;

				rps = new PointD3D[num];
				index = new int[num];

				double[] ls = new double[num];
				for (int i = 0; i < num; i++)
				{
					rps[i] = points[i];
					ls[i] = GetLL(basePoint, points[i]);
					index[i] = i;
				}

				for (int i = 0; i < lastIdx; i++)
				{
					for (int n = i + 1; n < num; n++)
					{
						if (ls[i] > ls[n])
						{
							l = ls[i];
							ls[i] = ls[n];
							ls[n] = l;
							sp = rps[i];
							rps[i] = rps[n];
							rps[n] = sp;
							idx = index[i];
							index[i] = index[n];
							index[n] = idx;
						}
					}
				}
			}
			finally
			{
			}

			return rps;
		}

		/// <summary>
		/// 線関数上で指定Y座標に対応するX座標を求める
		/// </summary>
		/// <param name="line">線関数</param>
		/// <param name="y">Y関数にアクセスするY座標</param>
		/// <returns>関数から求まったX座標</returns>
		public static double GetPointXOnLineFunction(
			LineD line,
			double y)
		{
			Double x = 0;

			try
			{
				// A LineD that is not IsLine yields 0.
				if (!line.IsLine)
				{
					return x;
				}

				// With IsXBase the line is y = K·x + B and is solved for x; otherwise it is stored
				// as x = K·y + B and evaluated directly. Example: IsXBase, K 2, B 1, y 5 give x 2.
				// With IsXBase and K 0 the double division gives infinity or NaN, not an
				// exception.
				if (line.IsXBase)
				{
					x = (y - line.B) / line.K;
				}
				else
				{
					x = (line.K * y) + line.B;
				}
			}
			finally
			{
			}

			return x;
		}

		/// <summary>
		/// 線関数上で指定X座標に対応するY座標を求める
		/// </summary>
		/// <param name="line">線関数</param>
		/// <param name="x">X関数にアクセスするX座標</param>
		/// <returns>関数から求まったY座標</returns>
		public static double GetPointYOnLineFunction(
			LineD line,
			double x)
		{
			Double y = 0;

			try
			{
				if (!line.IsLine)
				{
					return y;
				}

				// Mirror of GetPointXOnLineFunction: IsXBase evaluates y = K·x + B, otherwise x =
				// K·y + B is solved for y. Example: not IsXBase, K 0.5, B 3, x 4 give y 2.
				if (line.IsXBase)
				{
					y = (line.K * x) + line.B;
				}
				else
				{
					y = (x - line.B) / line.K;
				}
			}
			finally
			{
			}

			return y;
		}

		/// <summary>
		/// 線をpから見てtime倍延長したて値を求める
		/// </summary>
		/// <param name="baseP">線の基本点</param>
		/// <param name="directionP">線の方向を示す点</param>
		/// <param name="time">何倍に延長するか</param>
		/// <param name="length">基本長さ</param>
		/// <returns>計算した値</returns>
		public static PointD GetExtendedPoint(
			PointD baseP, PointD directionP,
			double time, double length)
		{
			PointD r = baseP;

			try
			{
				// The result is baseP + (directionP − baseP)·t with t = length / l + time, so time
				// scales the whole segment and length adds a fixed distance along it. Example:
				// baseP (0,0), directionP (3,4) (l = 5), time 1, length 5 give t = 2 and (6,8).
				// time 0 with length −1 moves one unit from baseP away from directionP.
				double dx = directionP.X - baseP.X;
				double dy = directionP.Y - baseP.Y;

				double l = GetL(baseP, directionP);
				double t = 0;
				// When the two points coincide, l is 0 and length cannot become a factor, so only
				// time is used; dx and dy are 0 then, and baseP comes back.
				if (l > 0)
				{
					t = (length / l) + time;
				}
				else
				{
					t = time;
				}

				r = AddByDxy(r, dx * t, dy * t);
			}
			finally
			{
			}

			return r;
		}

		/// <summary>
		/// 線をpから見てtime倍延長したて値を求める
		/// </summary>
		/// <param name="baseP">線の基本点</param>
		/// <param name="directionP">線の方向を示す点</param>
		/// <param name="time">何倍に延長するか</param>
		/// <param name="length">基本長さ</param>
		/// <returns>計算した値</returns>
		public static PointD3D GetExtendedPoint(
			PointD3D baseP, PointD3D directionP,
			double time, double length)
		{
			// The 3D overload passes through PointD casts, which drop Z, so the result's Z is
			// always 0.
			PointD r = (PointD)baseP;

			try
			{
				// t is found as in the 2D overload but with l measured in 3D, so for the same X
				// and Y offsets a larger Z gap gives a smaller length share.
				double dx = directionP.X - baseP.X;
				double dy = directionP.Y - baseP.Y;
				double dz = directionP.Z - baseP.Z;

				double l = GetL(baseP, directionP);
				double t = 0;
				if (l > 0)
				{
					t = (length / l) + time;
				}
				else
				{
					t = time;
				}

				r = (PointD)AddByDxyz((PointD3D)r, dx * t, dy * t, dz * t);
			}
			finally
			{
			}

			return (PointD3D)r;
		}

		/// <summary>
		/// 線をX、Y方向それぞれの倍率で延長した点を求める
		/// </summary>
		/// <param name="baseP">線の基本点</param>
		/// <param name="directionP">線の方向を示す点</param>
		/// <param name="timeX">X方向の倍率</param>
		/// <param name="timeY">Y方向の倍率</param>
		/// <returns>計算した値</returns>
		public static PointD GetExtendedPointXY(
			PointD baseP, PointD directionP,
			double timeX, double timeY)
		{
			PointD r = baseP;

			try
			{
				// Each axis is scaled separately: result = baseP + (dx·timeX, dy·timeY). timeX =
				// timeY = 1 returns directionP, and a factor of 0 keeps the base coordinate on
				// that axis.
				double dx = directionP.X - baseP.X;
				double dy = directionP.Y - baseP.Y;

				r = AddByDxy(r, dx * timeX, dy * timeY);
			}
			finally
			{
			}

			return r;
		}

		/// <summary>
		/// 線をX、Y、Z方向それぞれの倍率で延長した点を求める
		/// </summary>
		/// <param name="baseP">線の基本点</param>
		/// <param name="directionP">線の方向を示す点</param>
		/// <param name="timeX">X方向の倍率</param>
		/// <param name="timeY">Y方向の倍率</param>
		/// <param name="timeZ">Z方向の倍率</param>
		/// <returns>計算した値</returns>
		public static PointD3D GetExtendedPointXYZ(
			PointD3D baseP, PointD3D directionP,
			double timeX, double timeY, double timeZ)
		{
			PointD3D r = baseP;

			try
			{
				// Same per-axis scaling as GetExtendedPointXY, with Z scaled by timeZ.
				double dx = directionP.X - baseP.X;
				double dy = directionP.Y - baseP.Y;
				double dz = directionP.Z - baseP.Z;

				r = AddByDxyz(r, dx * timeX, dy * timeY, dz * timeZ);
			}
			finally
			{
			}

			return r;
		}

		/// <summary>
		/// 線を分割した目
		/// </summary>
		/// <param name="p1">線の基本点</param>
		/// <param name="p2">線の方向を示す点</param>
		/// <param name="count">割り数</param>
		/// <param name="p">求まったポイントを格納する配列</param>
		/// <returns>計算した値</returns>
		public static bool GetDividedPoints(PointD p1, PointD p2, int count,
			out PointD[] p)
		{
			bool ok = false;

			// count + 1 points are returned, both endpoints included, each computed from p1 plus i
			// steps rather than accumulated. Example: p1 (0,0), p2 (10,0), count 4 give x = 0,
			// 2.5, 5, 7.5, 10.
			p = new PointD[count + 1];
			try
			{
				double dx = (p2.X - p1.X) / count;
				double dy = (p2.Y - p1.Y) / count;
				for (int i = 0; i <= count; i++)
				{
					p[i] = AddByDxy(p1, dx * i, dy * i);
				}

				ok = true;
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 線を分割した目
		/// </summary>
		/// <param name="p1">線の基本点</param>
		/// <param name="p2">線の方向を示す点</param>
		/// <param name="startL">開始点</param>
		/// <param name="divL">割り幅</param>
		/// <param name="p">求まったポイントを格納する配列</param>
		/// <param name="restL">余り</param>
		/// <returns>計算した値</returns>
		public static bool GetDividedPoints(PointD p1, PointD p2,
			double startL, double divL,
			out PointD[] p, out double restL)
		{
			bool ok = false;
			p = null;
			restL = 0;

			// restL is set to the full length first, so the early return for startL beyond the
			// segment reports the whole length as remaining, with p left null.
			double l = GetL(p1, p2);
			double sumL = 0;

			try
			{
				restL = l;

				if (l < startL)
				{
					return ok;
				}

				double l2 = l - startL;

				int num = 0;
				if (l2 > 0)
				{
					// num counts the whole divL steps that fit after startL. Example: length 10,
					// startL 3, divL 2 give l2 7 and num 3.
					num = Convert.ToInt32(Math.Truncate(l2 / divL));
				}

				// The array holds p1, the startL point when startL > 0, and num further points;
				// for the example above that is 5 points at distances 0, 3, 5, 7, 9, with restL 1.
				if (startL > 0)
				{
					p = new PointD[num + 2];
				}
				else
				{
					p = new PointD[num + 1];
				}

				int pIdx = 0;
				p[pIdx] = p1;
				pIdx++;

				PointD pp = p1;
				if (startL > 0)
				{
					// GetExtendedPoint with time 0 moves exactly startL from p1 toward p2; each
					// later point moves divL from the previous one, again toward p2.
					pp = GetExtendedPoint(p1, p2, 0, startL);
					p[pIdx] = pp;
					pIdx++;
					sumL += startL;
				}

				if (num > 0)
				{
					for (int i = 0; i < num; i++)
					{
						pp = GetExtendedPoint(pp, p2, 0, divL);
						p[pIdx] = pp;
						pIdx++;
						sumL += divL;
					}
				}

				// restL is the length left beyond the last point; DivideLines receives it through
				// its nL variable and uses it to place the next cut.
				restL = l - sumL;

				ok = true;
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 折れ線を指定長さごとに分割する
		/// </summary>
		/// <param name="points">折れ線の点配列</param>
		/// <param name="divL">分割長さ</param>
		/// <returns>分割された折れ線の配列</returns>
		public static PointD[][] DivideLines(PointD[] points, double divL)
		{
			PointD[][] pp = null;

			// rH maps a piece number to a Hashtable lH, and each lH maps 0, 1, 2… to the points of
			// one piece. Keys are always the current Count, so both act as ordered lists and are
			// read back by index at the end.
			Hashtable rH = new Hashtable();
			Hashtable lH = null;

			PointD[] pps = null;

			double nL = 0; //次固定開始点距離

			// A null points array throws here; a single point gives num 0 and an empty result.
			int num = points.Length - 1;

			// pL is the running polyline length up to the end of segment i, pDL the part of it
			// already accounted for, and dL their difference for the current segment.
			double pL = 0;
			double pDL = 0;
			double dL = 0;
			double aL = 0; //割が行われた後の線長の累積

			lH = new Hashtable();
			for (int i = 0; i < num; i++)
			{
				pL += GetL(points[i], points[i + 1]);

				dL = pL - pDL;

				// A segment is divided when it and the length carried since the last cut (aL)
				// together reach divL, and always on the last segment so the tail is emitted.
				if (dL + aL >= divL || i == num - 1)
				{
					// nL goes in as the distance to the first cut and comes back as the remainder
					// after the last cut on this segment. If the segment is shorter than nL,
					// GetDividedPoints returns false, leaves pps null and puts the full segment
					// length in nL.
					if (GetDividedPoints(points[i], points[i + 1],
						nL, divL, out pps, out nL))
					{
						// Each consecutive pair of division points closes a piece: both are
						// appended to the current lH, which may already hold vertices from the
						// else branch, and a fresh lH is started.
						for (int n = 0; n < pps.Length - 1; n++)
						{
							lH.Add(lH.Count, pps[n]);
							lH.Add(lH.Count, pps[n + 1]);
							rH.Add(rH.Count, lH);
							lH = new Hashtable();
						}

						aL = 0;
					}

					// A positive nL starts the next piece at the last division point, if there is
					// one, and is added to aL. nL then becomes what is still missing before the
					// next cut. On the last segment the final vertex closes that piece.
					if (nL > 0)
					{
						if (pps != null && pps.Length != 0)
						{
							lH.Add(lH.Count, pps[pps.Length - 1]);
						}

						aL += nL;

						nL = divL - aL;
						//最終点を入れる
						if (i == num - 1)
						{
							lH.Add(lH.Count, points[i + 1]);

							rH.Add(rH.Count, lH);
						}
					}

					// pDL advances by this segment's share minus the new nL, and the next
					// segment's dL is measured from this value.
					pDL += dL - nL;
				}
				else
				{
					// A segment shorter than the remaining distance adds only its start vertex to
					// the current piece. Its length accumulates in aL, and pDL catches up with pL.
					lH.Add(lH.Count, points[i]);
					aL += dL;
					pDL += dL;
					nL = divL - aL;
				}
			}

			// Pieces are copied out in key order into a jagged array, one PointD[] per piece.
			pp = new PointD[rH.Count][];
			for (int i = 0; i < rH.Count; i++)
			{
				lH = (Hashtable)rH[i];
				pp[i] = new PointD[lH.Count];
				for (int n = 0; n < lH.Count; n++)
				{
					pp[i][n] = (PointD)lH[n];
				}
			}

			return pp;
		}

		/// <summary>
		/// ２本の線の交点を求める
		/// ２本の線はLineクラスで定義されたIsLineプロパティで
		/// 線であることが指定してある必要がある
		/// </summary>
		/// <param name="line1">線１</param>
		/// <param name="line2">線２</param>
		/// <param name="p">交点</param>
		/// <returns>交点が求まったかどうか</returns>
		public static bool GetIntersectionOfLineFunctions(
			LineD line1, LineD line2, out PointD p)
		{
			bool ok = false;

			try
			{
				p = PointD.Empty;

				if (!line1.IsLine)
				{
					return ok;
				}

				if (!line2.IsLine)
				{
					return ok;
				}

				// Each line is read as GetPointYOnLineFunction does: IsXBase means y = K·x + B,
				// otherwise x = K·y + B. The four flag combinations are handled separately. Equal
				// K with the same flag counts as parallel and returns false with p at
				// PointD.Empty, whatever the B values.
				double n = 0;
				double m = 0;
				if (line1.IsXBase)
				{       //線１はX軸に対して並行かどうか
					if (line2.IsXBase)
					{	 //線２はX軸に対して並行かどうか
						if (line1.K == line2.K)
						{	//両方の線がX軸に並行な場合
							//線が平行なので交点が無い
							return ok;
						}
						else
						{
							// K 0 in y = K·x + B is the horizontal line y = B, so that B is the
							// crossing's Y and X comes from the other line.
							if (line1.K == 0)
							{
								p.Y = line1.B;
								p.X = GetPointXOnLineFunction(line2, p.Y);
							}
							else if (line2.K == 0)
							{
								p.Y = line2.B;
								p.X = GetPointXOnLineFunction(line1, p.Y);
							}
							else
							{
								//線１も線２も共に平行でない
								p.X = (line2.B - line1.B) / (line1.K - line2.K);
								// The X above solves K1·x + B1 = K2·x + B2, that is x = (B2 −
								// B1)/(K1 − K2). Example: y = 2x + 1 and y = −x + 4 meet at x = 1,
								// y = 3.
								p.Y = GetPointYOnLineFunction(line1, p.X);
							}
						}
					}
					else
					{
						// line2 is in x = K·y + B form; with K 0 it is the vertical line x = B.
						if (line2.K == 0)
						{
							p.X = line2.B;
							p.Y = GetPointYOnLineFunction(line1, p.X);
						}
						else
						{
							//線１はX軸に並行
							//線２は線１に対して直交していない
							n = (line2.P2.Y - line2.P1.Y) /
								(line2.P2.X - line2.P1.X);
							// Otherwise line2's slope n and intercept m in y = n·x + m are rebuilt
							// from its endpoints rather than from K and B, and then intersected
							// with line1's y = K·x + B.
							m = line2.P1.Y - (n * line2.P1.X);
							p.X = (m - line1.B) / (line1.K - n);
							p.Y = GetPointYOnLineFunction(line1, p.X);
						}
					}
				}
				else
				{
					if (line2.IsXBase)
					{
						// Mirror of the case above with the roles swapped: line1 is the x = K·y +
						// B line, vertical when its K is 0.
						if (line1.K == 0)
						{
							p.X = line1.B;
							p.Y = GetPointYOnLineFunction(line2, p.X);
						}
						else
						{
							//線２はX軸に並行
							//線１は線２に対して直交していない
							n = (line1.P2.Y - line1.P1.Y) /
								(line1.P2.X - line1.P1.X);
							m = line1.P1.Y - (n * line1.P1.X);
							p.X = (m - line2.B) / (line2.K - n);
							p.Y = GetPointYOnLineFunction(line2, p.X);
						}
					}
					else
					{
						//線１も線２も共にX軸に対して平行でない場合
						if (line1.K == line2.K)
						{
							//どちらの線もX軸に対して同じ角度を持っている＝平行
							//平行の場合は、交点が無い
							return (ok);
						}
						else
						{
							// Both lines are in x = K·y + B form, and a line with K 0 is the
							// vertical line x = B.
							if (line1.K == 0)
							{
								p.X = line1.B;
								p.Y = GetPointYOnLineFunction(line2, p.X);
							}
							else if (line2.K == 0)
							{
								p.X = line2.B;
								p.Y = GetPointYOnLineFunction(line1, p.X);
							}
							else
							{
								// Solves K1·y + B1 = K2·y + B2 for y, then takes x from line1.
								p.Y = (line2.B - line1.B) / (line1.K - line2.K);
								p.X = GetPointXOnLineFunction(line1, p.Y);
							}
						}
					}
				}

				ok = true;
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 線１と複数の線との交点を求め複数交点を返す
		/// </summary>
		/// <param name="linebase">基本線</param>
		/// <param name="isOnBase">線上かどうか</param>
		/// <param name="lines">他の線の配列</param>
		/// <param name="p">求まった交点</param>
		/// <returns>交点が求まったかどうか</returns>
		public static bool GetIntersectionOfLines(
			LineD linebase, bool isOnBase, LineD[] lines,
			out PointD[] p)
		{
			bool ok = false;

			try
			{
				// p starts as a one-element array holding a default point, so callers get a
				// non-null array even when the result is false.
				p = new PointD[1];

				if (!linebase.IsLine)
				{
					return ok;
				}

				// GetLength(0) is the array length, and a null lines throws. ps is sized for every
				// line hitting and is trimmed at the end.
				int num = lines.GetLength(0);
				PointD[] ps = new PointD[num];

				int pNum = 0;
				PointD wk;
				bool okp;
				for (int i = 0; i < num; i++)
				{
					okp = false;
					// An unbounded-line crossing is kept only when IsOnLine places it on lines[i]
					// and, with isOnBase, also on linebase; parallel pairs are skipped.
					if (GetIntersectionOfLineFunctions(linebase,
						lines[i], out wk))
					{
						if (lines[i].IsOnLine(wk))
						{
							if (isOnBase)
							{
								if (linebase.IsOnLine(wk))
								{
									okp = true;
								}
							}
							else
							{
								okp = true;
							}
						}

						if (okp)
						{
							pNum++;
							ps[pNum - 1] = wk;
						}
					}
				}

				// Hits are returned in the order of lines, not by distance.
				if (pNum > 0)
				{
					ok = true;

					p = new PointD[pNum];
					for (int i = 0; i < pNum; i++)
					{
						p[i] = ps[i];
					}
				}
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 線１と複数の線との交点を求め複数交点を返す
		/// </summary>
		/// <param name="linebase">基本線</param>
		/// <param name="isOnBase">線上かどうか</param>
		/// <param name="lines">他の線の配列</param>
		/// <param name="p">求まった交点</param>
		/// <param name="index">線が求まったときのインデックス</param>
		/// <returns>交点が求まったかどうか</returns>
		public static bool GetIntersectionOfLines(
			LineD linebase, bool isOnBase, LineD[] lines,
			out PointD[] p, out int[] index)
		{
			bool ok = false;

			try
			{
				p = new PointD[1];
				// index stays null whenever the result is false.
				index = null;

				if (!linebase.IsLine)
				{
					return ok;
				}

				int num = lines.GetLength(0);
				PointD[] ps = new PointD[num];
				int[] idx = new int[num];

				int pNum = 0;
				PointD wk;
				bool okp;
				for (int i = 0; i < num; i++)
				{
					okp = false;
					if (GetIntersectionOfLineFunctions(linebase,
						lines[i], out wk))
					{
						if (lines[i].IsOnLine(wk))
						{
							if (isOnBase)
							{
								if (linebase.IsOnLine(wk))
								{
									okp = true;
								}
							}
							else
							{
								okp = true;
							}
						}

						if (okp)
						{
							pNum++;
							ps[pNum - 1] = wk;
							// idx records which element of lines produced each accepted hit, so
							// index[k] names the line behind p[k].
							idx[pNum - 1] = i;
						}
					}
				}

				if (pNum > 0)
				{
					ok = true;

					p = new PointD[pNum];
					index = new int[pNum];
					for (int i = 0; i < pNum; i++)
					{
						p[i] = ps[i];
						index[i] = idx[i];
					}
				}
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 線１と複数の線との交点を求め基本線のキック手前の単一交点を返す
		/// </summary>
		/// <param name="linebase">基本線</param>
		/// <param name="isOnBase">線上かどうか</param>
		/// <param name="pBase">基本線のキック手前の基準点、基本線はほぼ線分で指定する</param>
		/// <param name="lines">他の線の配列</param>
		/// <param name="p">求まった交点</param>
		/// <param name="index">線が求まったときのインデックス</param>
		/// <returns>交点が求まったかどうか</returns>
		public static bool GetIntersectionOfLines_Near(
			LineD linebase, bool isOnBase,
			PointD pBase,
			LineD[] lines,
			out PointD p, out int index)
		{
			bool ok = false;

			try
			{
				p = new PointD();
				// index −1 means nothing found and decides the return value at the end.
				index = -1;

				if (!linebase.IsLine)
				{
					return ok;
				}

				// dis starts at 1e8 as a squared distance, so only crossings closer than 10000
				// units to pBase can be chosen. The strict comparison keeps the earliest line on
				// ties.
				double dis = 100000000.0d;
				PointD po;
				bool okp;
				double dis2;
				for (int i = 0, imax = lines.Length; i < imax; i++)
				{
					okp = false;
					if (GetIntersectionOfLineFunctions(linebase,
						lines[i], out po))
					{
						if (lines[i].IsOnLine(po))
						{
							if (isOnBase)
							{
								if (linebase.IsOnLine(po))
								{
									okp = true;
								}
							}
							else
							{
								okp = true;
							}
						}

						if (okp)
						{
							dis2 = Geometry.GetLL(pBase, po);
							if (dis > dis2)
							{
								dis = dis2;
								p = po;
								index = i;
							}
						}
					}
				}

				if (index > -1)
				{
					ok = true;
				}
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 線１と複数の線との交点を求め基準点から最も遠い交点を返す
		/// </summary>
		/// <param name="linebase">基本線</param>
		/// <param name="isOnBase">線上かどうか</param>
		/// <param name="pBase">基本線のキック手前の基準点、基本線はほぼ線分で指定する</param>
		/// <param name="lines">他の線の配列</param>
		/// <param name="p">求まった交点</param>
		/// <param name="index">線が求まったときのインデックス</param>
		/// <param name="ignidx">無視するインデックス</param>
		/// <returns>交点が求まったかどうか</returns>
		public static bool GetIntersectionOfLines_Far(
			LineD linebase, bool isOnBase,
			PointD pBase,
			LineD[] lines, int ignidx,
			out PointD p, out int index)
		{
			bool ok = false;

			try
			{
				p = new PointD();
				index = -1;

				if (!linebase.IsLine)
				{
					return ok;
				}

				// dis starts at −1, below any squared distance, so the first accepted hit is
				// always taken; a later one replaces it only when strictly farther.
				double dis = -1.0d;
				PointD po;
				bool okp;
				double dis2;
				for (int i = 0, imax = lines.Length; i < imax; i++)
				{
					// The line at ignidx is skipped, and a value outside the array's range skips
					// nothing.
					if (i != ignidx)
					{
						okp = false;
						if (GetIntersectionOfLineFunctions(linebase,
							lines[i], out po))
						{
							if (lines[i].IsOnLine(po))
							{
								if (isOnBase)
								{
									if (linebase.IsOnLine(po))
									{
										okp = true;
									}
								}
								else
								{
									okp = true;
								}
							}

							if (okp)
							{
								dis2 = Geometry.GetLL(pBase, po);
								if (dis < dis2)
								{
									dis = dis2;
									p = po;
									index = i;
								}
							}
						}
					}
				}

				if (index > -1)
				{
					ok = true;
				}
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 線１と複数の線との交点を求めソートの基準点から近い順に返す
		/// </summary>
		/// <param name="linebase">基本線</param>
		/// <param name="isOnBase">線上かどうか</param>
		/// <param name="sortBase">ソートの基準点</param>
		/// <param name="lines">他の線の配列</param>
		/// <param name="p">求まった交点</param>
		/// <param name="index">線が求まったときのインデックス</param>
		/// <returns>交点が求まったかどうか</returns>
		public static bool GetIntersectionOfLines(
			LineD linebase, bool isOnBase,
			PointD sortBase,
			LineD[] lines,
			out PointD[] p, out int[] index)
		{
			bool ok = false;

			try
			{
				p = new PointD[1];
				index = null;

				if (!linebase.IsLine)
				{
					return ok;
				}

				int num = lines.GetLength(0);
				PointD[] ps = new PointD[num];
				int[] idx = new int[num];

				// dists holds squared distances from sortBase and indx the hit numbers 0..pNum−1.
				// Only these two are swapped, and the copy loop reads ps and idx through indx.
				double[] dists = new double[num];
				int[] indx = new int[num];

				int pNum = 0;
				PointD wk;
				bool okp;
				for (int i = 0; i < num; i++)
				{
					okp = false;
					if (GetIntersectionOfLineFunctions(linebase,
						lines[i], out wk))
					{
						if (lines[i].IsOnLine(wk))
						{
							if (isOnBase)
							{
								if (linebase.IsOnLine(wk))
								{
									okp = true;
								}
							}
							else
							{
								okp = true;
							}
						}

						if (okp)
						{
							pNum++;
							ps[pNum - 1] = wk;
							idx[pNum - 1] = i;

							dists[pNum - 1] = GetLL(sortBase, wk);
							indx[pNum - 1] = pNum - 1;
						}
					}
				}

				if (pNum > 0)
				{
					ok = true;

					p = new PointD[pNum];
					index = new int[pNum];

					//ソートしなおす
					double swk = 0.0;
					int wki = 0;
					for (int i = 0; i < pNum - 1; i++)
					{
						for (int n = i + 1; n < pNum; n++)
						{
							if (dists[i] > dists[n])
							{
								swk = dists[i];
								dists[i] = dists[n];
								dists[n] = swk;

								wki = indx[i];
								indx[i] = indx[n];
								indx[n] = wki;
							}
						}
					}

					//ソートさせた値を格納しなおす
					for (int i = 0; i < pNum; i++)
					{
						// Example: hits with distances [4, 1] sort to indx [1, 0], so p[0] is the
						// second hit and index[0] is that hit's position in lines.
						p[i] = ps[indx[i]];
						index[i] = idx[indx[i]];
					}
				}
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 線１と複数の線との交点を求め前後判定を行い中心から近い順に複数交点を返す
		/// </summary>
		/// <param name="linebase">基本線</param>
		/// <param name="isOnBase">線上かどうか</param>
		/// <param name="pointbase">基本点 </param>
		/// <param name="lines">他の線の配列</param>
		/// <param name="p">求まった交点</param>
		/// <param name="index">線が求まったときのインデックス</param>
		/// <param name="isFront">手前かどうか</param>
		/// <returns>交点が求まったかどうか</returns>
		public static bool GetIntersectionOfLines_FB(
			LineD linebase, bool isOnBase,
			PointD pointbase,
			LineD[] lines,
			out PointD[] p, out int[] index, out bool[] isFront)
		{
			bool ok = false;

			try
			{
				p = new PointD[1];
				index = new int[1];
				isFront = new bool[1];

				if (!linebase.IsLine)
				{
					return ok;
				}

				// pointbase must lie on linebase according to IsOnLine, or the call fails with
				// one-element default arrays.
				if (!linebase.IsOnLine(pointbase))
				{
					return ok;
				}

				int num = lines.GetLength(0);
				PointD[] ps = new PointD[num];
				int[] idx = new int[num];
				bool[] pIsFront = new bool[num];

				double[] dists = new double[num];
				int[] indx = new int[num];

				int pNum = 0;
				double baseD = 0;

				// baseD is +1 when P1→P2 runs toward larger X (IsXBase) or larger Y (otherwise),
				// and −1 in every other case, equal coordinates included.
				if (linebase.IsXBase)
				{
					if (linebase.P2.X > linebase.P1.X)
					{
						baseD = 1.0d;
					}
					else
					{
						baseD = -1.0d;
					}
				}
				else
				{
					if (linebase.P2.Y > linebase.P1.Y)
					{
						baseD = 1.0d;
					}
					else
					{
						baseD = -1.0d;
					}
				}

				PointD wk;
				bool okp;
				for (int i = 0; i < num; i++)
				{
					okp = false;
					if (GetIntersectionOfLineFunctions(linebase,
						lines[i], out wk))
					{
						if (lines[i].IsOnLine(wk))
						{
							if (isOnBase)
							{
								if (linebase.IsOnLine(wk))
								{
									okp = true;
								}
							}
							else
							{
								okp = true;
							}
						}

						if (okp)
						{
							pNum++;
							ps[pNum - 1] = wk;
							idx[pNum - 1] = i;

							dists[pNum - 1] = GetLL(pointbase, wk);
							indx[pNum - 1] = pNum - 1;

							// A hit is in front when its coordinate on that axis lies strictly
							// beyond pointbase in the P1→P2 direction; a hit level with pointbase
							// counts as behind. Example: IsXBase line (0,0)→(10,0) with pointbase
							// (5,0): a hit at x 7 gives (7−5)·1 > 0 and is in front, while x 3 is
							// behind.
							if (linebase.IsXBase)
							{
								if ((wk.X - pointbase.X) * baseD > 0.0d)
								{
									pIsFront[pNum - 1] = true;
								}
								else
								{
									pIsFront[pNum - 1] = false;
								}
							}
							else
							{
								if ((wk.Y - pointbase.Y) * baseD > 0.0d)
								{
									pIsFront[pNum - 1] = true;
								}
								else
								{
									pIsFront[pNum - 1] = false;
								}
							}
						}
					}
				}

				if (pNum > 0)
				{
					ok = true;

					p = new PointD[pNum];
					index = new int[pNum];
					isFront = new bool[pNum];

					//ソートしなおす
					double swk = 0.0;
					int wki = 0;
					// Sorting reorders only dists and indx; isFront travels with p and index
					// through indx in the copy loop.
					for (int i = 0; i < pNum - 1; i++)
					{
						for (int n = i + 1; n < pNum; n++)
						{
							if (dists[i] > dists[n])
							{
								swk = dists[i];
								dists[i] = dists[n];
								dists[n] = swk;

								wki = indx[i];
								indx[i] = indx[n];
								indx[n] = wki;
							}
						}
					}

					//ソートさせた値を格納しなおす
					for (int i = 0; i < pNum; i++)
					{
						p[i] = ps[indx[i]];
						index[i] = idx[indx[i]];
						isFront[i] = pIsFront[indx[i]];
					}
				}
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 線１と複数の線との交点を求め中心から近い前後２本の線を返す
		/// </summary>
		/// <param name="linebase">基本線</param>
		/// <param name="isOnBase">線上かどうか</param>
		/// <param name="pointbase">基本点 </param>
		/// <param name="lines">他の線の配列</param>
		/// <param name="mainP">指定した値</param>
		/// <param name="subP">もう一方の値</param>
		/// <param name="mainL">指定した値</param>
		/// <param name="subL">もう一方の値</param>
		/// <returns>前後の交点が求まったかどうか</returns>
		public static bool GetInteresctionOfLines_FB2(
			LineD linebase, bool isOnBase,
			PointD pointbase,
			LineD[] lines,
			out PointD mainP, out PointD subP,
			out LineD mainL, out LineD subL)
		{
			bool ok = false;
			bool[] isFront = null;
			PointD[] ps = null;
			int[] index = null;

			mainP = PointD.Empty;
			subP = PointD.Empty;
			mainL = new LineD();
			subL = new LineD();

			if (!GetIntersectionOfLines_FB(linebase, isOnBase, pointbase,
				lines, out ps, out index, out isFront))
			{
				return ok;
			}

			// After a successful GetIntersectionOfLines_FB the arrays are sorted by distance from
			// pointbase, so element 0 is the closest crossing and becomes the main result.
			mainL = lines[index[0]];
			mainP = ps[0];

			subL = new LineD();
			int num = isFront.Length;

			bool mainIsFront = isFront[0];
			// With a single crossing the result is false, but mainP and mainL are already filled.
			if (num < 2)
			{
				return ok;
			}

			// subP and subL become the closest crossing on the other side of pointbase from the
			// main one. If all crossings share a side, the result is false and subL stays a new
			// LineD.
			for (int i = 1; i < num; i++)
			{
				if (isFront[i] != mainIsFront)
				{
					subL = lines[index[i]];
					subP = ps[i];
					ok = true;
					break;
				}
			}

			return ok;
		}

		//------------
		/// <summary>
		/// 点Ｐから線に降ろした垂線の線の交わった点
		/// </summary>
		/// <param name="p">点</param>
		/// <param name="line">線</param>
		/// <param name="pep">垂線との交点</param>
		/// <param name="peline">求まった垂線線</param>
		/// <returns>垂線が求まったかどうか</returns>
		public static bool GetPerpendicular(
			PointD p, LineD line,
			out PointD pep, out LineD peline)
		{
			// Delegates with isOnLine true, so only a foot that falls on the segment counts.
			return GetPerpendicular(p, line, true, out pep, out peline);
		}

		/// <summary>
		/// 点Ｐから線に降ろした垂線の線の交わった点
		/// </summary>
		/// <param name="p">点</param>
		/// <param name="line">線</param>
		/// <param name="isOnLine">線上かどうか</param>
		/// <param name="pep">垂線との交点</param>
		/// <param name="peline">求まった垂線線</param>
		/// <returns>垂線が求まったかどうか</returns>
		public static bool GetPerpendicular(
			PointD p, LineD line, bool isOnLine,
			out PointD pep, out LineD peline)
		{
			bool ok = false;

			try
			{
				pep = PointD.Empty;
				peline = new LineD();

				if (!line.IsLine)
				{
					return ok;
				}

				if (line.IsXBase)
				{
					// Foot of the perpendicular from p to y = K·x + B: x = (p.X + K·(p.Y − B)) /
					// (K² + 1). Example: K 1, B 0, p (2,0) give x 1, then y 1.
					pep.X = (p.X + (line.K * (p.Y - line.B))) /
						((line.K * line.K) + 1.0d);
					pep.Y = GetPointYOnLineFunction(line, pep.X);
				}
				else
				{
					// Same formula with x and y swapped, for the x = K·y + B form.
					pep.Y = (p.Y + (line.K * (p.X - line.B))) /
						((line.K * line.K) + 1.0d);
					pep.X = GetPointXOnLineFunction(line, pep.Y);
				}

				// The foot must lie on the segment unless isOnLine is false. On success peline
				// runs from p to the foot with width 1; otherwise it stays a new LineD.
				ok = (line.IsOnLine(pep) || (!isOnLine));

				if (ok)
				{
					peline.SetLine(p, pep, 1.0d);
				}
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 複数の線に降ろした垂線の線の交わった点を求め近い順に返す
		/// </summary>
		/// <param name="p">点</param>
		/// <param name="lines">線</param>
		/// <param name="pep">垂線との交点</param>
		/// <param name="peline">求まった垂線線</param>
		/// <param name="index">指定した線</param>
		/// <returns>垂線が求まったかどうか</returns>
		public static bool GetPerpendiculars(
			PointD p, LineD[] lines,
			out PointD[] pep, out LineD[] peline, out int[] index)
		{
			bool ok = false;

			try
			{
				pep = new PointD[1];
				peline = new LineD[1];
				index = new int[1];

				int num = lines.GetLength(0);
				PointD[] ps = new PointD[num];
				LineD[] ds = new LineD[num];
				int[] ix = new int[num];

				double[] dists = new double[num];
				int[] indx = new int[num];

				int pNum = 0;
				PointD wkP;
				LineD wklD;

				for (int i = 0; i < num; i++)
				{
					// Lines whose foot falls outside them are left out. The rest are sorted by
					// squared distance from p, nearest first, and index[k] gives the position in
					// lines.
					if (GetPerpendicular(p, lines[i], out wkP, out wklD))
					{
						pNum++;
						ix[pNum - 1] = i;
						ps[pNum - 1] = wkP;
						ds[pNum - 1] = wklD;
						dists[pNum - 1] = GetLL(p, wkP);
						indx[pNum - 1] = pNum - 1;
					}
				}

				if (pNum > 0)
				{
					ok = true;

					pep = new PointD[pNum];
					peline = new LineD[pNum];
					index = new int[pNum];

					//ソートしなおす
					double swk = 0.0;
					int wki = 0;
					for (int i = 0; i < pNum - 1; i++)
					{
						for (int n = i + 1; n < pNum; n++)
						{
							if (dists[i] > dists[n])
							{
								swk = dists[i];
								dists[i] = dists[n];
								dists[n] = swk;

								wki = indx[i];
								indx[i] = indx[n];
								indx[n] = wki;
							}
						}
					}

					//ソートさせた値を格納しなおす
					for (int i = 0; i < pNum; i++)
					{
						pep[i] = ps[indx[i]];
						peline[i] = ds[indx[i]];
						index[i] = ix[indx[i]];
					}
				}
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 点Ｐから線上の最も近い点を求める
		/// </summary>
		/// <param name="p">点</param>
		/// <param name="line">線</param>
		/// <param name="pep">垂線との交点</param>
		/// <param name="peline">求まった垂線線</param>
		/// <returns>最も近い点が求まったかどうか</returns>
		public static bool GetNearest(
			PointD p, LineD line,
			out PointD pep, out LineD peline)
		{
			bool ok = false;

			try
			{
				pep = PointD.Empty;
				peline = new LineD();

				//線でなければ
				if (!line.IsLine)
				{
					return ok;
				}

				//線上に点があれば求めない
				if (line.IsOnLine(p))
				{
					return ok;
				}

				//垂線で求まればそれを返す
				if (GetPerpendicular(p, line, out pep, out peline))
				{
					ok = true;
					return ok;
				}

				//先端で、求まる場合はその先端を返す
				double dl = GetLL(p, line.P1);
				double dp = GetLL(p, line.P2);

				if (dl < dp)
				{
					pep = line.P1;
				}
				else
				{
					pep = line.P2;
				}

				peline.SetLine(p, pep, 1.0d);
				ok = true;

			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// ある点に近い距離にある線を指定距離の中から複数求める
		/// </summary>
		/// <param name="p">点</param>
		/// <param name="lines">線</param>
		/// <param name="r">半径</param>
		/// <param name="pep">垂線との交点</param>
		/// <param name="peline">求まった垂線線</param>
		/// <param name="index">線が求まったときのインデックス</param>
		/// <returns>線が求まったかどうか</returns>
		public static bool GetNearest(
			PointD p, LineD[] lines, double r,
			out PointD[] pep, out LineD[] peline, out int[] index)
		{
			bool ok = false;

			try
			{
				pep = new PointD[1];
				peline = new LineD[1];
				index = new int[1];

				int num = lines.GetLength(0);
				PointD[] ps = new PointD[num];
				LineD[] ds = new LineD[num];
				int[] ix = new int[num];

				double[] dists = new double[num];
				int[] indx = new int[num];

				int pNum = 0;
				PointD wkP;
				LineD wklD;
				double dl;
				// r is compared as r² against the squared distances from GetLL. Lines on which p
				// already lies are not returned, because GetNearest fails for them.
				double dr = r * r;

				for (int i = 0; i < num; i++)
				{
					if (GetNearest(p, lines[i], out wkP, out wklD))
					{
						dl = GetLL(p, wkP);

						if (dl <= dr)
						{
							pNum++;
							ix[pNum - 1] = i;
							ps[pNum - 1] = wkP;
							ds[pNum - 1] = wklD;
							dists[pNum - 1] = dl;
							indx[pNum - 1] = pNum - 1;
						}
					}
				}

				if (pNum > 0)
				{
					ok = true;

					pep = new PointD[pNum];
					peline = new LineD[pNum];
					index = new int[pNum];

					//ソートしなおす
					double swk = 0.0;
					int wki = 0;
					for (int i = 0; i < pNum - 1; i++)
					{
						for (int n = i + 1; n < pNum; n++)
						{
							if (dists[i] > dists[n])
							{
								swk = dists[i];
								dists[i] = dists[n];
								dists[n] = swk;

								wki = indx[i];
								indx[i] = indx[n];
								indx[n] = wki;
							}
						}
					}

					//ソートさせた値を格納しなおす
					for (int i = 0; i < pNum; i++)
					{
						pep[i] = ps[indx[i]];
						peline[i] = ds[indx[i]];
						index[i] = ix[indx[i]];
					}
				}
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// ラインに近い矩形の先端座標を求める
		/// </summary>
		/// <param name="line">指定する線</param>
		/// <param name="angle">線と直結している矩形の回転角度</param>
		/// <param name="width">幅</param>
		/// <param name="height">高さ</param>
		/// <param name="minR">指定ラインを直進する長さ</param>
		/// <returns>求まった座標</returns>
		public static PointD GetNearestRectCenter(
			LineD line, double angle,
			double width, double height, double minR)
		{
			PointD ret = PointD.Empty;

			if (!line.IsLine)
			{
				return ret;
			}

			PointD[] pps = new PointD[4];
			double[] ds = new double[4];

			double w = width / 2.0d;
			double h = height / 2.0d;

			PointD wkPl = PointD.Empty;
			LineD wkld = new LineD();

			// The line is turned by angle about its midpoint and passed through SetInRadius(2000);
			// its P2 serves as the centre of the trial rectangle.
			LineD linew = RotateLine(angle, line);
			linew.SetInRadius(2000);

			// Axis-aligned corners at ±width/2 and ±height/2 around that centre.
			pps[0] = AddByDxy(linew.P2, -w, -h);
			pps[1] = AddByDxy(linew.P2, w, -h);
			pps[2] = AddByDxy(linew.P2, w, h);
			pps[3] = AddByDxy(linew.P2, -w, h);

			PointD[] p2s = new PointD[4];

			for (int i = 0; i < 4; i++)
			{
				// If any corner has no nearest point on the line, for instance because it lies
				// exactly on it, the method returns PointD.Empty.
				if (GetNearest(pps[i], line, out wkPl, out wkld))
				{
					p2s[i] = wkPl;
					ds[i] = GetLL(pps[i], wkPl);
				}
				else
				{
					return ret;
				}
			}

			// Picks the corner closest to the line, and the first one wins ties.
			double min = ds[0];
			int idx = 0;
			for (int i = 1; i < 4; i++)
			{
				if (ds[i] < min)
				{
					min = ds[i];
					idx = i;
				}
			}

			// (dx, dy) is the offset from that corner to the centre, so ret is where the centre
			// lands when the corner is moved onto its nearest point on the line.
			double dx = linew.P2.X - pps[idx].X;
			double dy = linew.P2.Y - pps[idx].Y;

			ret = AddByDxy(p2s[idx], dx, dy);

			// GetExtendedPoint with time 1 gives foot + (ret − foot)·(1 + minR / l), pushing ret a
			// further minR along the direction from the foot. If ret equals the foot, it is
			// returned unchanged.
			ret = GetExtendedPoint(p2s[idx], ret, 1, minR);

			return ret;
		}

		/// <summary>
		/// PointD型からPointに変換する
		/// </summary>
		/// <param name="value">PointD型の変数</param>
		/// <returns>Point変数</returns>
		public static System.Drawing.Point ToPoint(PointD value)
		{
			System.Drawing.Point p = new Point();
			try
			{
				// Math.Truncate cuts toward zero (2.9 → 2, −2.9 → −2). Values outside the int
				// range, or NaN, make Convert.ToInt32 throw, and the catch turns that into
				// Point.Empty.
				p.X = Convert.ToInt32(Math.Truncate(value.X));
				p.Y = Convert.ToInt32(Math.Truncate(value.Y));
			}
			catch
			{
				p = Point.Empty;
			}

			return p;
		}

		/// <summary>
		/// PointD型からPointFに変換する
		/// </summary>
		/// <param name="value">PointD型の変数</param>
		/// <returns>Point変数</returns>
		public static System.Drawing.PointF ToPointF(PointD value)
		{
			// The float cast keeps about seven significant digits, so large coordinates lose
			// fractional precision.
			return new PointF((float)value.X, (float)value.Y);
		}

		/// <summary>
		/// PointD型の配列からPointFの配列に変換する
		/// </summary>
		/// <param name="value">PointD型の配列</param>
		/// <returns>PointFの配列</returns>
		public static System.Drawing.PointF[] ToPointF(PointD[] value)
		{
			// A null array throws; the output has the same length and order as the input.
			int num = value.Length;
			PointF[] fps = new PointF[num];
			for (int i = 0; i < num; i++)
			{
				fps[i] = ToPointF(value[i]);
			}

			return fps;
		}

		//-----------
		/// <summary>
		/// （d_X、d_Y）の差分を求める
		/// </summary>
		/// <param name="value">移動するPointD型の値</param>
		/// <param name="dx">X方向の移動量</param>
		/// <param name="dy">Y方向の移動量</param>
		/// <returns>移動したPointD型の値</returns>
		public static PointD AddByDxy(PointD value, double dx, double dy)
		{
			PointD RetPt = value;

			RetPt.X = RetPt.X + dx;
			RetPt.Y = RetPt.Y + dy;

			return RetPt;
		}

		/// <summary>
		/// （d_X、d_Y、d_Z）の差分を求める
		/// </summary>
		/// <param name="value">移動するPointD3D型の値</param>
		/// <param name="dx">X方向の移動量</param>
		/// <param name="dy">Y方向の移動量</param>
		/// <param name="dz">Z方向の移動量</param>
		/// <returns>移動したPointD3D型の値</returns>
		public static PointD3D AddByDxyz(PointD3D value, double dx, double dy, double dz)
		{
			PointD3D RetPt = value;

			RetPt.X = RetPt.X + dx;
			RetPt.Y = RetPt.Y + dy;
			RetPt.Z = RetPt.Z + dz;

			return RetPt;
		}

		/// <summary>
		/// ポイントからベジェ曲線の座標点を求める
		/// </summary>
		/// <param name="p">基本ポイント</param>
		/// <param name="resP">求めた座標</param>
		/// <param name="culctime">計算する深さの回数</param>
		/// <returns>成功したかどうか</returns>
		public static bool GetBeziersPoints(
			PointD[] p, out PointD[] resP, int culctime)
		{
			bool ok = false;
			resP = null;
			try
			{
				// A cubic curve needs at least four points. Segments are read as p[0..3], p[3..6]
				// and so on, each sharing its end point with the next.
				if (p.Length < 4)
				{
					return ok;
				}

				int wk =
					Convert.ToInt32(Math.Truncate((p.Length - 1) / 3.0d + 1.0d));
				if (p.Length < (wk - 1) * 3 + 1)
				{
					return ok;
				}

				// num is the number of whole cubic segments, and points beyond index 3·num are
				// ignored. Example: 7 points give 2 segments, and so do 8.
				int num = (p.Length - 1) / 3;
				int numA = num;
				int jk = 1;
				// jk = 2^culctime is the spacing between control points in resP, leaving jk − 1
				// free slots between each pair for GetBezierPoints to fill.
				for (int i = 0; i < culctime; i++)
				{
					jk = jk * 2;
				}

				numA = numA * jk;

				// Example: 4 points and culctime 2 give jk 4 and numB = 1·4·3 + 1 = 13 slots, with
				// the control points at 0, 4, 8 and 12.
				int numB = numA * 3 + 1;
				resP = new PointD[numB];

				int cnt = 0;
				int resCnt = 0;
				int bfrCnt = 0;
				resP[resCnt] = p[cnt];
				// Each segment's three further control points are placed at spacing jk after the
				// current start and then subdivided in place. bfrCnt moves to the segment's last
				// point, which is the next segment's first.
				for (int i = 0; i < num; i++)
				{
					for (int n = 0; n < 3; n++)
					{
						cnt++;
						resCnt += jk;
						resP[resCnt] = p[cnt];
					}

					GetBezierPoints(ref resP, bfrCnt, culctime);
					bfrCnt = resCnt;
				}

				ok = true;
			}
			catch (Exception)
			{
			}

			// Any exception from the subdivision leaves ok false; resP may already be allocated
			// and partly filled.
			return ok;
		}

		/// <summary>
		/// ポイントからベジェ曲線の座標点を求める
		/// </summary>
		/// <param name="p">基本ポイント</param>
		/// <param name="idx">基本ポイントの配列番号</param>
		/// <param name="culctime">計算する深さの回数</param>
		protected static void GetBezierPoints(
			ref PointD[] p, int idx, int culctime)
		{
			// On entry the four control points sit at idx, idx+s, idx+2s and idx+3s, with s =
			// 2^culctime. After the decrement, jk is s/2 and jj is s. One de Casteljau split at t
			// = 0.5 then writes its results into the jk-spaced slots in between.
			culctime--;
			int jk = 1;
			for (int i = 0; i < culctime; i++)
			{
				jk *= 2;
			}

			int jj = jk * 2;
			int cA = idx + jj;
			int cB = idx + jk;
			int cB2 = cB + jk;
			int cAA = cA + jj;
			int cCA = cAA + jk;

			// The order of writes matters. p[cB2] and p[cAA] overwrite the slots that held the
			// second and third control points, so each original value is read (into cB, wk and
			// cCA) before its slot is replaced.
			p[cB] = GetMiddleP(p[idx], p[cA]);

			PointD wk = GetMiddleP(p[cA], p[cA + jj]);

			p[cB2] = GetMiddleP(p[cB], wk);

			cA += jj;

			p[cCA] = GetMiddleP(p[cA], p[cA + jj]);

			p[cAA] = GetMiddleP(p[cCA], wk);

			// idx + 3·jk receives the curve point at t = 0.5, which both halves share. Example
			// with culctime 1 and idx 0: slots 1 to 5 receive mid(P0,P1), the left inner point,
			// the curve midpoint, the right inner point and mid(P2,P3).
			p[cA - jk] = GetMiddleP(p[cB2], p[cAA]);

			// Recursion stops once the spacing has been halved down to 1. Otherwise the left half
			// (idx to idx+3jk) and the right half (idx+3jk to idx+6jk) are split again at the
			// halved spacing.
			if (culctime < 1)
			{
				return;
			}

			GetBezierPoints(ref p, idx, culctime);

			GetBezierPoints(ref p, cA - jk, culctime);
		}

		/// <summary>
		/// 3D用ポイントからベジェ曲線の座標点を求める
		/// </summary>
		/// <param name="p">基本ポイント</param>
		/// <param name="resP">求めた座標</param>
		/// <param name="culctime">計算する深さの回数</param>
		/// <returns>成功したかどうか</returns>
		public static bool GetBeziersPoints(
			PointD3D[] p, out PointD3D[] resP, int culctime)
		{
			bool ok = false;
			resP = null;
			try
			{
				if (p.Length < 4)
				{
					return ok;
				}

				int wk =
					Convert.ToInt32(Math.Truncate((p.Length - 1) / 3.0d + 1.0d));
				if (p.Length < (wk - 1) * 3 + 1)
				{
					return ok;
				}

				// Same layout and checks as the PointD overload.
				int num = (p.Length - 1) / 3;
				int numA = num;
				int jk = 1;
				for (int i = 0; i < culctime; i++)
				{
					jk = jk * 2;
				}

				numA = numA * jk;

				int numB = numA * 3 + 1;
				resP = new PointD3D[numB];

				int cnt = 0;
				int resCnt = 0;
				int bfrCnt = 0;
				resP[resCnt] = p[cnt];
				for (int i = 0; i < num; i++)
				{
					for (int n = 0; n < 3; n++)
					{
						cnt++;
						resCnt += jk;
						resP[resCnt] = p[cnt];
					}

					GetBezierPoints(ref resP, bfrCnt, culctime);
					bfrCnt = resCnt;
				}

				ok = true;
			}
			catch (Exception)
			{
			}

			return ok;
		}

		/// <summary>
		/// 3D用ポイントからベジェ曲線の座標点を求める
		/// </summary>
		/// <param name="p">基本ポイント</param>
		/// <param name="idx">基本ポイントの配列番号</param>
		/// <param name="culctime">計算する深さの回数</param>
		protected static void GetBezierPoints(
			ref PointD3D[] p, int idx, int culctime)
		{
			// Identical to the 2D subdivision, using the GetMiddleP overload that also averages Z.
			culctime--;
			int jk = 1;
			for (int i = 0; i < culctime; i++)
			{
				jk *= 2;
			}

			int jj = jk * 2;
			int cA = idx + jj;
			int cB = idx + jk;
			int cB2 = cB + jk;
			int cAA = cA + jj;
			int cCA = cAA + jk;

			p[cB] = GetMiddleP(p[idx], p[cA]);

			PointD3D wk = GetMiddleP(p[cA], p[cA + jj]);

			p[cB2] = GetMiddleP(p[cB], wk);

			cA += jj;

			p[cCA] = GetMiddleP(p[cA], p[cA + jj]);

			p[cAA] = GetMiddleP(p[cCA], wk);

			p[cA - jk] = GetMiddleP(p[cB2], p[cAA]);

			if (culctime < 1)
			{
				return;
			}

			GetBezierPoints(ref p, idx, culctime);

			GetBezierPoints(ref p, cA - jk, culctime);
		}

		/// <summary>
		/// 円を描くための座標を取得する
		/// </summary>
		/// <param name="oP">原点</param>
		/// <param name="xr">X半径</param>
		/// <param name="yr">Y半径</param>
		/// <param name="resP">求めた座標</param>
		/// <returns>成功したかどうか</returns>
		public static bool GetCirclePoints(
			PointD oP, double xr, double yr, out PointD[] resP)
		{
			bool ok = false;
			resP = null;

			// sT is the step in degrees. Convert.ToInt32(359 / 10) rounds 35.9 to 36, so 36 points
			// are made at 0°, 10°, …, 350°; the start point is not repeated at the end.
			double sT = 10.0F;
			double jk = (sT * Math.PI) / 180;

			try
			{
				int num = Convert.ToInt32(359.0d / sT);
				resP = new PointD[num];
				double t = 0.0d;
				for (int i = 0; i < num; i++)
				{
					t = jk * i;
					// xr and yr are separate radii, so unequal values give an axis-aligned
					// ellipse; angles advance counterclockwise in Y-up coordinates.
					resP[i].X = Math.Cos(t) * xr + oP.X;
					resP[i].Y = Math.Sin(t) * yr + oP.Y;
				}

				ok = true;
			}
			finally
			{
			}

			return ok;
		}

		/// <summary>
		/// 線を太らせるための座標
		/// </summary>
		/// <param name="points">基本となるポイント</param>
		/// <param name="width">線の幅</param>
		/// <param name="resP">求めた座標</param>
		/// <returns>成功したかどうか</returns>
		public static bool GetPointsToDrawLineWidth(
			PointD[] points, Double width, out PointD[] resP)
		{
			bool ok = false;
			resP = null;

			int lastIdx = 0;

			lastIdx = points.Length - 1;

			// Fewer than two points gives false with resP null.
			if (lastIdx <= 0)
			{
				return ok;
			}

			PointD bP = PointD.Empty;//中点
			PointD bbP = PointD.Empty;//１つ前の座
			PointD cP = PointD.Empty;//線座
			PointD nnP = PointD.Empty;//従線座標
			PointD nP = PointD.Empty;//従線座標
			double dX = 0.0;
			double dY = 0.0;
			double th = 0.0;
			double startOffset = 0.0;
			double endAngle = 0.0;
			double endOffset = 0.0;
			double halfWidth = 0.0;
			double ang = 0.0;
			PointD cp1 = PointD.Empty;//結局の計算
			PointD cp2 = PointD.Empty;//結局の計算
			PointD cp3 = PointD.Empty;//結局の計算
			PointD cp4 = PointD.Empty;//結局の計算
			PointD pp1 = PointD.Empty;//結局の計算
			PointD pp2 = PointD.Empty;//結局の計算
			// A segment bevelled at both ends adds four points to one side, so four per input
			// point plus a margin of 40 bounds both buffers.
			PointD[] rP = new PointD[points.Length * 4 + 40]; //求める座標
			int cnt1 = 0;
			PointD[] rP2 = new PointD[points.Length * 4 + 40]; //求める座標
			int cnt2 = 0;


			// cP is the point before the current segment; it starts as the last point and then
			// follows bbP.
			cP = points[lastIdx];//一番最後の要素を

			int num;
			for (int i = 0; i < lastIdx; i++)
			{
				bbP = points[i];

				// For the last segment (lastIdx − i equal to 1) nnP is taken from points[0];
				// otherwise it is the point after nP.
				switch (lastIdx - i)
				{
					case 0:
						nP = points[0];
						nnP = points[1];
						break;

					case 1:
						nP = points[i + 1];
						nnP = points[0];
						break;

					default:
						nP = points[i + 1];
						nnP = points[i + 2];
						break;
				}

				//bbPとnPが異なれば
				dX = nP.X - bbP.X;
				dY = nP.Y - bbP.Y;
				// Zero-length segments add no outline points.
				if (dX != 0.0 || dY != 0.0)
				{
					// ang is the segment's normal, its direction turned by +90 degrees.
					ang = CGDrawLibrary.Geometry.GetArcTan(
						dX,
						dY) + (Math.PI / 2);

					//上線計算
					if (i > 1)
					{
						// From the third segment on, the start edge follows the miter direction at
						// bbP from GetAngleEnP2L. Its offset is half the width divided by |cos| of
						// the angle between miter and normal, keeping the edge width/2 from the
						// segment. A 90° turn puts the miter 45° off the normal, giving
						// (width/2)/0.707 ≈ 0.707·width; an exact cosine of 0 uses 10·width
						// instead.
						th = GetAngleEnP2L(
							cP,
							bbP,
							nP);

						if (Math.Cos((th - ang)) == 0.0)
						{
							startOffset = width * 10.0;
						}
						else
						{
							startOffset = width / Math.Abs(Math.Cos((th - ang))) / 2.0;
						}
					}
					else
					{
						// For the first two segments the start edge is the plain normal at half
						// width; dX and dY are reused as Atan2 inputs that produce that normal.
						dY = nP.X - bbP.X;
						dX = -nP.Y + bbP.Y;
						th = GetArcTan(
							dX,
							dY);

						startOffset = width / 2.0;
					}

					// The end edge uses the miter at nP toward nnP, except on the last segment,
					// where it is the plain normal at half width.
					if (i < lastIdx - 1)
					{
						endAngle = GetAngleEnP2L(
							bbP,
							nP,
							nnP);

						if (Math.Cos((ang - endAngle)) == 0.0)
						{
							endOffset = width * 10.0;
						}
						else
						{
							endOffset = width / Math.Abs(Math.Cos(ang - endAngle)) / 2.0;
						}
					}
					else
					{
						dY = nP.X - bbP.X;
						dX = -nP.Y + bbP.Y;
						endAngle = GetArcTan(
							dX,
							dY);

						endOffset = width / 2.0;
					}

					// cp1 and cp4 are the start corners on either side of bbP, and cp2 and cp3 the
					// end corners at nP. cp1 and cp2 lie along the miter angles, cp4 and cp3
					// opposite them.
					cp1.X = Math.Cos(th) * startOffset + bbP.X;
					cp1.Y = Math.Sin(th) * startOffset + bbP.Y;

					cp2.X = Math.Cos(endAngle) * endOffset + nP.X;
					cp2.Y = Math.Sin(endAngle) * endOffset + nP.Y;

					cp3.X = Math.Cos(endAngle + Math.PI) * endOffset + nP.X;
					cp3.Y = Math.Sin(endAngle + Math.PI) * endOffset + nP.Y;

					cp4.X = Math.Cos(th + Math.PI) * startOffset + bbP.X;
					cp4.Y = Math.Sin(th + Math.PI) * startOffset + bbP.Y;

					halfWidth = width / 2.0;

					// ang is recomputed as the same normal through the Atan2(dx, −dy) form, for
					// the half-width bevel points below.
					dY = nP.X - bbP.X;
					dX = -nP.Y + bbP.Y;

					ang = GetArcTan(
						dX,
						dY);

					// A start miter longer than 1.5·width is bevelled. bP is the midpoint of the
					// neighbouring points, and whichever corner lies farther from it (cp1 or cp4)
					// is replaced by two half-width points, one along the miter and one along the
					// normal. The other side keeps its miter corner.
					if (startOffset > width * 1.5 && i > 0)
					{
						bP = GetMiddleP(cP, nP);

						if (GetLL(cp1, bP) > GetLL(cp4, bP))
						{
							pp1.X = Math.Cos(ang) * halfWidth + bbP.X;
							pp1.Y = Math.Sin(ang) * halfWidth + bbP.Y;
							pp2.X = Math.Cos(th) * halfWidth + bbP.X;
							pp2.Y = Math.Sin(th) * halfWidth + bbP.Y;

							rP[cnt1] = pp2;
							cnt1++;
							rP[cnt1] = pp1;
							cnt1++;
							rP2[cnt2] = cp4;
							cnt2++;
						}
						else
						{
							pp1.X = Math.Cos(ang + Math.PI) * halfWidth + bbP.X;
							pp1.Y = Math.Sin(ang + Math.PI) * halfWidth + bbP.Y;
							pp2.X = Math.Cos(th + Math.PI) * halfWidth + bbP.X;
							pp2.Y = Math.Sin(th + Math.PI) * halfWidth + bbP.Y;
							rP2[cnt2] = pp2;
							cnt2++;
							rP2[cnt2] = pp1;
							cnt2++;
							rP[cnt1] = cp1;
							cnt1++;
						}
					}
					else
					{
						rP2[cnt2] = cp4;
						cnt2++;
						rP[cnt1] = cp1;
						cnt1++;
					}

					//始点終点のストアド
					if (endOffset > width * 1.5 && i < lastIdx)
					{
						//中点追加
						bP = GetMiddleP(bbP, nnP);

						// The end miter gets the same bevel test, using the midpoint of bbP and
						// nnP and the end corners cp2 and cp3.
						if (GetLL(cp2, bP) > GetLL(cp3, bP))
						{
							pp1.X = Math.Cos(ang) * halfWidth + nP.X;
							pp1.Y = Math.Sin(ang) * halfWidth + nP.Y;
							pp2.X = Math.Cos(endAngle) * halfWidth + nP.X;
							pp2.Y = Math.Sin(endAngle) * halfWidth + nP.Y;

							rP[cnt1] = pp1;
							cnt1++;
							rP[cnt1] = pp2;
							cnt1++;
							rP2[cnt2] = cp3;
							cnt2++;
						}
						else
						{
							pp1.X = Math.Cos(ang + Math.PI) * halfWidth + nP.X;
							pp1.Y = Math.Sin(ang + Math.PI) * halfWidth + nP.Y;
							pp2.X = Math.Cos(endAngle + Math.PI) * halfWidth + nP.X;
							pp2.Y = Math.Sin(endAngle + Math.PI) * halfWidth + nP.Y;
							rP[cnt1] = cp2;
							cnt1++;
							rP2[cnt2] = pp1;
							cnt2++;
							rP2[cnt2] = pp2;
							cnt2++;
						}
					}
					else
					{
						rP[cnt1] = cp2;
						cnt1++;
						rP2[cnt2] = cp3;
						cnt2++;
					}
				}

				// cP moves on even for skipped zero-length segments.
				cP = bbP;
			}

			//後ろから前に書込み
			resP = new PointD[cnt1 + cnt2];
			num = 0;
			for (int i = 0; i < cnt1; i++)
			{
				resP[num] = rP[i];
				num++;
			}

			// rP2 is appended in reverse, so the result runs down one side and back up the other
			// as one closed outline.
			for (int i = cnt2 - 1; i >= 0; i--)
			{
				resP[num] = rP2[i];
				num++;
			}

			ok = true;

			return ok;
		}

		/// <summary>
		/// 線を太らせるための座標
		/// </summary>
		/// <param name="points">基本となるポイント</param>
		/// <param name="width">線の幅</param>
		/// <param name="resP">求めた座標</param>
		/// <returns>成功したかどうか</returns>
		public static bool GetPointsToDrawLineWidth(
			PointD[] points, Double width, out DPointD[] resP)
		{
			bool ok = false;
			resP = null;

			int lastIdx = 0;

			lastIdx = points.Length - 1;

			if (lastIdx <= 0)
			{
				return ok;
			}

			PointD bP = PointD.Empty;//中点
			PointD bbP = PointD.Empty;//１つ前の座
			PointD cP = PointD.Empty;//線座
			PointD nnP = PointD.Empty;//従線座標
			PointD nP = PointD.Empty;//従線座標
			double dX = 0.0;
			double dY = 0.0;
			double th = 0.0;
			double startOffset = 0.0;
			double endAngle = 0.0;
			double endOffset = 0.0;
			double halfWidth = 0.0;
			double ang = 0.0;
			PointD cp1 = PointD.Empty;//結局の計算
			PointD cp2 = PointD.Empty;//結局の計算
			PointD cp3 = PointD.Empty;//結局の計算
			PointD cp4 = PointD.Empty;//結局の計算
			PointD pp1 = PointD.Empty;//結局の計算
			PointD pp2 = PointD.Empty;//結局の計算
			// Each segment adds at most four pairs, two at its start and two at its end; the array
			// is trimmed into resP at the end.
			DPointD[] rP = new DPointD[points.Length * 4 + 40]; //求める座標
			int cnt1 = 0;


			cP = points[lastIdx];//一番最後の要素を

			for (int i = 0; i < lastIdx; i++)
			{
				bbP = points[i];

				switch (lastIdx - i)
				{
					case 0:
						nP = points[0];
						nnP = points[1];
						break;

					case 1:
						nP = points[i + 1];
						nnP = points[0];
						break;

					default:
						nP = points[i + 1];
						nnP = points[i + 2];
						break;
				}

				//bbPとnPが異なれば
				dX = nP.X - bbP.X;
				dY = nP.Y - bbP.Y;
				// The edge geometry matches the PointD[] overload; only the output form differs.
				if (dX != 0.0 || dY != 0.0)
				{
					ang = CGDrawLibrary.Geometry.GetArcTan(
						dX,
						dY) + (Math.PI / 2);

					//上線計算
					if (i > 1)
					{
						th = GetAngleEnP2L(
							cP,
							bbP,
							nP);

						if (Math.Cos((th - ang)) == 0.0)
						{
							startOffset = width * 10.0;
						}
						else
						{
							startOffset = width / Math.Abs(Math.Cos((th - ang))) / 2.0;
						}
					}
					else
					{
						dY = nP.X - bbP.X;
						dX = -nP.Y + bbP.Y;
						th = GetArcTan(
							dX,
							dY);

						startOffset = width / 2.0;
					}

					if (i < lastIdx - 1)
					{
						endAngle = GetAngleEnP2L(
							bbP,
							nP,
							nnP);

						if (Math.Cos((ang - endAngle)) == 0.0)
						{
							endOffset = width * 10.0;
						}
						else
						{
							endOffset = width / Math.Abs(Math.Cos(ang - endAngle)) / 2.0;
						}
					}
					else
					{
						dY = nP.X - bbP.X;
						dX = -nP.Y + bbP.Y;
						endAngle = GetArcTan(
							dX,
							dY);

						endOffset = width / 2.0;
					}

					cp1.X = Math.Cos(th) * startOffset + bbP.X;
					cp1.Y = Math.Sin(th) * startOffset + bbP.Y;

					cp2.X = Math.Cos(endAngle) * endOffset + nP.X;
					cp2.Y = Math.Sin(endAngle) * endOffset + nP.Y;

					cp3.X = Math.Cos(endAngle + Math.PI) * endOffset + nP.X;
					cp3.Y = Math.Sin(endAngle + Math.PI) * endOffset + nP.Y;

					cp4.X = Math.Cos(th + Math.PI) * startOffset + bbP.X;
					cp4.Y = Math.Sin(th + Math.PI) * startOffset + bbP.Y;

					halfWidth = width / 2.0;

					dY = nP.X - bbP.X;
					dX = -nP.Y + bbP.Y;

					ang = GetArcTan(
						dX,
						dY);

					if (startOffset > width * 1.5 && i > 0)
					{
						bP = GetMiddleP(cP, nP);

						if (GetLL(cp1, bP) > GetLL(cp4, bP))
						{
							pp1.X = Math.Cos(ang) * halfWidth + bbP.X;
							pp1.Y = Math.Sin(ang) * halfWidth + bbP.Y;
							pp2.X = Math.Cos(th) * halfWidth + bbP.X;
							pp2.Y = Math.Sin(th) * halfWidth + bbP.Y;

							// Instead of two side lists, each entry pairs a point on one side with
							// a point on the other; here both half-width bevel points pair with
							// the unbevelled corner cp4.
							rP[cnt1].P1 = pp2;
							rP[cnt1].P2 = cp4;
							cnt1++;
							rP[cnt1].P1 = pp1;
							rP[cnt1].P2 = cp4;
							cnt1++;
						}
						else
						{
							pp1.X = Math.Cos(ang + Math.PI) * halfWidth + bbP.X;
							pp1.Y = Math.Sin(ang + Math.PI) * halfWidth + bbP.Y;
							pp2.X = Math.Cos(th + Math.PI) * halfWidth + bbP.X;
							pp2.Y = Math.Sin(th + Math.PI) * halfWidth + bbP.Y;
							// Mirror case: the bevel points lie on the cp4 side and both pair with
							// cp1.
							rP[cnt1].P1 = cp1;
							rP[cnt1].P2 = pp2;
							cnt1++;
							rP[cnt1].P1 = cp1;
							rP[cnt1].P2 = pp1;
							cnt1++;
						}
					}
					else
					{
						// Without a bevel the start gives one pair across bbP, cp1 to cp4.
						rP[cnt1].P1 = cp1;
						rP[cnt1].P2 = cp4;
						cnt1++;
					}

					//始点終点のストアド
					if (endOffset > width * 1.5 && i < lastIdx)
					{
						//中点追加
						bP = GetMiddleP(bbP, nnP);

						if (GetLL(cp2, bP) > GetLL(cp3, bP))
						{
							pp1.X = Math.Cos(ang) * halfWidth + nP.X;
							pp1.Y = Math.Sin(ang) * halfWidth + nP.Y;
							pp2.X = Math.Cos(endAngle) * halfWidth + nP.X;
							pp2.Y = Math.Sin(endAngle) * halfWidth + nP.Y;

							// End bevels pair the half-width points with the opposite end corner:
							// cp3 here, cp2 in the mirror case.
							rP[cnt1].P1 = pp1;
							rP[cnt1].P2 = cp3;
							cnt1++;
							rP[cnt1].P1 = pp2;
							rP[cnt1].P2 = cp3;
							cnt1++;
						}
						else
						{
							pp1.X = Math.Cos(ang + Math.PI) * halfWidth + nP.X;
							pp1.Y = Math.Sin(ang + Math.PI) * halfWidth + nP.Y;
							pp2.X = Math.Cos(endAngle + Math.PI) * halfWidth + nP.X;
							pp2.Y = Math.Sin(endAngle + Math.PI) * halfWidth + nP.Y;
							rP[cnt1].P1 = cp2;
							rP[cnt1].P2 = pp1;
							cnt1++;
							rP[cnt1].P1 = cp2;
							rP[cnt1].P2 = pp2;
							cnt1++;
						}
					}
					else
					{
						// Otherwise one pair across nP, cp2 to cp3.
						rP[cnt1].P1 = cp2;
						rP[cnt1].P2 = cp3;
						cnt1++;
					}
				}

				cP = bbP;
			}

			// Entries stay in the order they were added, segment by segment.
			resP = new DPointD[cnt1];
			for (int i = 0; i < cnt1; i++)
			{
				resP[i] = rP[i];
			}

			ok = true;

			return ok;
		}

		/// <summary>
		/// 線を太らせるためのポリゴン座標を求める
		/// </summary>
		/// <param name="points">基本となるポイント</param>
		/// <param name="width">線の幅</param>
		/// <param name="isPolygon">ポリゴンかどうか</param>
		/// <param name="resPoly">求めた座標</param>
		/// <returns>成功したかどうか</returns>
		public static bool GetPointsToDrawLineWidth2(
			PointD[] points,
			double width,
			bool isPolygon,
			out List<List<PointD>> resPoly)
		{
			LineD wkLc = new LineD();
			LineD wkLg2 = new LineD();
			LineD wkLd = new LineD();
			LineD wkLd2 = new LineD();
			LineD wkLe = new LineD();
			LineD wkLg = new LineD();
			// hasPrevious is false only on the first pass. It becomes true once one segment has
			// been stored in wkLd/wkLd2/wkLg2, so joins are built only between a segment and the
			// one before it.
			bool hasPrevious = false;

			resPoly = new List<List<PointD>>();
			// Capacity is only a starting size; the list grows as needed.
			resPoly.Capacity = 100;

			// Fewer than two points returns false with an empty list; every other input returns
			// true.
			if (points.Length < 2)
			{
				return false;
			}

			List<PointD> poly;
			PointD bP;
			PointD bbP;
			PointD mP1;
			PointD mP2;
			PointD nP;
			PointD nnP;
			LineD wkLp;
			LineD wkLn;
			LineD wkLm;
			double d1;
			double d2;

			// miter is the longest allowed distance from a joint to a join tip, five times the
			// width; w is half the width.
			double miter = width * 5.0d;
			double w = width / 2.0d;

			int stidx = 0;
			int enidx = points.Length - 1;
			// In polygon mode the loop runs from −1 to points.Length − 1. Both i = −1 and i =
			// points.Length − 1 build the closing edge from the last point to points[0], so that
			// edge gets joins on both sides.
			if (isPolygon)
			{
				stidx = -1;
				enidx = points.Length;
			}

			for (int i = stidx; i < enidx; i++)
			{
				//線を作成
				if (i == -1)
				{
					wkLc = new LineD(points[points.Length - 1], points[0], 1.0d);
				}
				else if (i == points.Length - 1)
				{
					wkLc = new LineD(points[i], points[0], 1.0d);
				}
				else
				{
					wkLc = new LineD(points[i], points[i + 1], 1.0d);
				}

				//直角の線を作る
				wkLe = RotateLine(90, wkLc);

				//プロット配列作成
				wkLg = RotateLine(90, wkLc);
				// Both perpendicular copies are turned 90 degrees about the segment's midpoint,
				// given w through SetInRadius, and placed by MoveToPoint at the segment's start
				// (wkLe) and end (wkLg).
				wkLe.SetInRadius(w);
				wkLg.SetInRadius(w);

				wkLe.MoveToPoint(wkLc.P1);
				wkLg.MoveToPoint(wkLc.P2);

				poly = new List<PointD>();
				poly.Capacity = 4;
				resPoly.Add(poly);

				// The body quad runs across the start and then back across the end in reverse, so
				// its four points go around the rectangle.
				poly.Add(wkLe.P1);
				poly.Add(wkLe.P2);
				poly.Add(wkLg.P2);
				poly.Add(wkLg.P1);

				//マイター計算
				if (hasPrevious)
				{
					// bP is the midpoint between the previous segment's start and this segment's
					// end. Whichever side's pair of cross-line ends lies farther from it is taken
					// as the outer side of the turn, and equal distances add no join.
					bP = GetMiddleP(wkLd.P1, wkLc.P2);
					mP1 = GetMiddleP(wkLg2.P1, wkLe.P1);
					mP2 = GetMiddleP(wkLg2.P2, wkLe.P2);
					d1 = GetLL(bP, mP1);
					d2 = GetLL(bP, mP2);
					if (d1 > d2)
					{
						// The outer edges of both segments, taken as unbounded lines, meet at bbP,
						// the miter tip; if they are parallel, no join is added.
						wkLn = new LineD(wkLe.P1, wkLg.P1, 1.0d);
						wkLp = new LineD(wkLd2.P1, wkLg2.P1, 1.0d);
						if (GetIntersectionOfLineFunctions(wkLn, wkLp, out bbP))
						{
							// A tip farther than miter from the joint is cut. A line perpendicular
							// to joint→tip at distance miter crosses both edges at nP and nnP, and
							// the join becomes a five-point polygon.
							if (GetL(wkLc.P1, bbP) > miter)
							{
								bP = GetExtendedPoint(wkLc.P1, bbP, 0, miter);
								wkLm = new LineD(wkLc.P1, bP, 1.0d);
								wkLm.MoveToPoint(bP);
								wkLm = RotateLine(90.0d, wkLm);
								GetIntersectionOfLineFunctions(wkLp, wkLm, out nP);
								GetIntersectionOfLineFunctions(wkLn, wkLm, out nnP);
								poly = new List<PointD>();
								resPoly.Add(poly);
								poly.Capacity = 6;
								// The join starts w from the joint on the side away from the tip.
								// It then uses the previous segment's end corner and this
								// segment's start corner, each moved one unit away from the tip.
								bP = GetExtendedPoint(wkLc.P1, bbP, 0, -w);
								poly.Add(bP);
								bP = GetExtendedPoint(wkLg2.P1, bbP, 0, -1.0d);
								poly.Add(bP);
								poly.Add(nP);
								poly.Add(nnP);
								bP = GetExtendedPoint(wkLe.P1, bbP, 0, -1.0);
								poly.Add(bP);
							}
							else
							{
								// A shorter tip is kept, and the join is a four-point polygon
								// through bbP.
								poly = new List<PointD>();
								resPoly.Add(poly);
								poly.Capacity = 4;
								bP = GetExtendedPoint(wkLc.P1, bbP, 0, -w);
								poly.Add(bP);
								bP = GetExtendedPoint(wkLg2.P1, bbP, 0, -1.0);
								poly.Add(bP);
								poly.Add(bbP);
								bP = GetExtendedPoint(wkLe.P1, bbP, 0, -1.0);
								poly.Add(bP);
							}
						}
					}
					else if (d1 < d2)
					{
						// Same construction on the P2 side of the cross lines.
						wkLn = new LineD(wkLe.P2, wkLg.P2, 1.0d);
						wkLp = new LineD(wkLd2.P2, wkLg2.P2, 1.0d);
						if (GetIntersectionOfLineFunctions(wkLn, wkLp, out bbP))
						{
							if (GetL(wkLc.P1, bbP) > miter)
							{
								bP = GetExtendedPoint(wkLc.P1, bbP, 0, miter);
								wkLm = new LineD(wkLc.P1, bP, 1.0d);
								wkLm.MoveToPoint(bP);
								wkLm = RotateLine(90.0d, wkLm);
								GetIntersectionOfLineFunctions(wkLp, wkLm, out nP);
								GetIntersectionOfLineFunctions(wkLn, wkLm, out nnP);
								poly = new List<PointD>();
								resPoly.Add(poly);
								poly.Capacity = 6;
								bP = GetExtendedPoint(wkLc.P1, bbP, 0, -w);
								poly.Add(bP);
								bP = GetExtendedPoint(wkLg2.P2, bbP, 0, -1.0);
								poly.Add(bP);
								poly.Add(nP);
								poly.Add(nnP);
								bP = GetExtendedPoint(wkLe.P2, bbP, 0, -1.0);
								poly.Add(bP);
							}
							else
							{
								poly = new List<PointD>();
								resPoly.Add(poly);
								poly.Capacity = 4;
								bP = GetExtendedPoint(wkLc.P1, bbP, 0, -w);
								poly.Add(bP);
								bP = GetExtendedPoint(wkLg2.P2, bbP, 0, -1.0);
								poly.Add(bP);
								poly.Add(bbP);
								bP = GetExtendedPoint(wkLe.P2, bbP, 0, -1.0);
								poly.Add(bP);
							}
						}
					}
				}

				wkLd = wkLc;
				wkLd2 = wkLe;
				wkLg2 = wkLg;
				hasPrevious = true;
			}

			return true;
		}

		/// <summary>
		/// 交差判定
		/// </summary>
		/// <param name="line">線</param>
		/// <param name="st">矩形の始点</param>
		/// <param name="en">矩形の終点</param>
		/// <returns>交差</returns>
		public static bool IsInterescted(LineD line, PointD3D st, PointD3D en)
		{
			// For an IsXBase line only the rectangle sides x = st.X and x = en.X are tested. Each
			// counts when that X is within the line's X range and the line's Y there falls between
			// st.Y and en.Y per CGCulc.TestPInArea. Other lines test the sides y = st.Y and y =
			// en.Y the same way, and Z is ignored.
			if (line.IsXBase)
			{
				if (line.IsXinMinAndMax(st.X) &&
					CGCulc.TestPInArea(GetPointYOnLineFunction(line, st.X), st.Y, en.Y))
				{
					return true;
				}

				if (line.IsXinMinAndMax(en.X) &&
					CGCulc.TestPInArea(GetPointYOnLineFunction(line, en.X), st.Y, en.Y))
				{
					return true;
				}
			}
			else
			{
				if (line.IsYinMinAndMax(st.Y) &&
					CGCulc.TestPInArea(GetPointXOnLineFunction(line, st.Y), st.X, en.X))
				{
					return true;
				}

				if (line.IsYinMinAndMax(en.Y) &&
					CGCulc.TestPInArea(GetPointXOnLineFunction(line, en.Y), st.X, en.X))
				{
					return true;
				}

			}

			return false;
		}

		/// <summary>
		/// 矩形内の線部分
		/// </summary>
		/// <param name="points">線配列</param>
		/// <param name="rect">矩形</param>
		/// <returns>求まった線</returns>
		public static PointF[] GetLinePointsInRect(
			System.Drawing.PointF[] points,
			System.Drawing.RectangleF rect)
		{
			PointF[] rps = null;

			// Only points[0] and points[1] are used as the segment, so the array must hold at
			// least two entries.
			bool[] isIn = new bool[points.Length];
			PointD[] pps = new PointD[points.Length];

			//点が矩形の中にあるかを求める
			for (int i = 0; i < points.Length; i++)
			{
				pps[i] = new PointD(points[i].X, points[i].Y);
				isIn[i] = Geometry.IsInRect(points[i], rect);
			}

			//線の両端が矩形に含まれる場合はそのまま返す
			if (isIn[0] && isIn[1])
			{
				// When both ends are inside, the input array itself is returned.
				rps = points;
			}
			else if (isIn[0] || isIn[1])
			{
				// With one end inside, the rectangle's four edges become lines between the corners
				// from CGCulc.GetRectPoints, with the first corner repeated to close the loop.
				LineD line = new LineD(pps[0], pps[1], 1.0d);
				LineD[] lines = new LineD[4];
				PointD[] corners = CGCulc.GetRectPoints(
					new PointD(rect.X, rect.Y),
					new PointD(rect.Right, rect.Bottom));
				List<PointD> cornerLoop = new List<PointD>();
				cornerLoop.AddRange(corners);
				cornerLoop.Add(corners[0]);

				for (int i = 0; i < 4; i++)
				{
					lines[i] = new LineD(cornerLoop[i], cornerLoop[i + 1], 1.0d);
				}

				PointD[] p;
				// isOnBase is false, so a crossing need only lie on an edge, and the first hit in
				// edge order replaces the outside end. With neither end inside, the result is
				// null.
				if (!Geometry.GetIntersectionOfLines(line, false, lines, out p))
				{
					//交差しなければ
					return rps;
				}
				PointD p2 = p[0];

				rps = new System.Drawing.PointF[2];
				if (isIn[0])
				{
					rps[0] = points[0];
					rps[1] = new System.Drawing.PointF((float)p2.X, (float)p2.Y);
				}
				else
				{
					rps[0] = new System.Drawing.PointF((float)p2.X, (float)p2.Y);
					rps[1] = points[1];
				}
			}

			return rps;
		}

		/// <summary>
		/// 矩形内判定
		/// </summary>
		/// <param name="point">点</param>
		/// <param name="rect">矩形</param>
		/// <returns>矩形に入っているか</returns>
		public static bool IsInRect(
			System.Drawing.PointF point,
			System.Drawing.RectangleF rect)
		{
			// Edges are inclusive, and a rectangle with negative width or height contains no
			// point.
			if ((rect.X <= point.X && point.X <= rect.Right) &&
				(rect.Y <= point.Y && point.Y <= rect.Bottom))
			{
				return true;
			}

			return false;
		}

		//-----------
		/// <summary>
		/// 点配列の最小値と最大値を求める
		/// </summary>
		/// <param name="min">最小</param>
		/// <param name="max">最大</param>
		/// <param name="isStart">始めかどうか</param>
		/// <param name="ps">点配列</param>
		public static void GetMaxMin(
			ref PointD min, ref PointD max,
			bool isStart, PointD[] ps)
		{
			// A null or empty array leaves min and max untouched, even when isStart is true.
			if (ps == null || ps.Length < 1)
			{
				return;
			}

			// isStart seeds the bounds from the first point. With false, the current min and max
			// are only widened, so calls over several arrays accumulate one bounding box.
			if (isStart)
			{
				min.X = ps[0].X;
				min.Y = ps[0].Y;
				max.X = ps[0].X;
				max.Y = ps[0].Y;
			}

			foreach (PointD pp in ps)
			{
				if (min.X > pp.X)
				{
					min.X = pp.X;
				}

				if (min.Y > pp.Y)
				{
					min.Y = pp.Y;
				}

				if (max.X < pp.X)
				{
					max.X = pp.X;
				}

				if (max.Y < pp.Y)
				{
					max.Y = pp.Y;
				}
			}
		}

		//-----------
		/// <summary>
		/// 3D用点配列の最小値と最大値を求める
		/// </summary>
		/// <param name="min">最小</param>
		/// <param name="max">最大</param>
		/// <param name="isStart">始めかどうか</param>
		/// <param name="ps">３D用の点配列</param>
		public static void GetMaxMin(
			ref PointD3D min, ref PointD3D max,
			bool isStart, PointD3D[] ps)
		{
			// Same rules as the 2D overload, with Z tracked as well.
			if (ps == null || ps.Length < 1)
			{
				return;
			}

			if (isStart)
			{
				min.X = ps[0].X;
				min.Y = ps[0].Y;
				min.Z = ps[0].Z;
				max.X = ps[0].X;
				max.Y = ps[0].Y;
				max.Z = ps[0].Z;
			}

			foreach (PointD3D pp in ps)
			{
				if (min.X > pp.X)
				{
					min.X = pp.X;
				}

				if (min.Y > pp.Y)
				{
					min.Y = pp.Y;
				}

				if (min.Z > pp.Z)
				{
					min.Z = pp.Z;
				}

				if (max.X < pp.X)
				{
					max.X = pp.X;
				}

				if (max.Y < pp.Y)
				{
					max.Y = pp.Y;
				}

				if (max.Z < pp.Z)
				{
					max.Z = pp.Z;
				}
			}
		}
	}
}
