/*
 * Static helpers for the library's double-precision 2D and 3D geometry. They cover per-axis
 * arithmetic on PointD3D, SizeD3D and AngleD3D values, range and rectangle tests, and bounding
 * boxes. They also build rectangle corner lists and ellipse outlines, compute fit-to-range
 * scaling, and do rounding. Struct arguments arrive as copies and the array overloads fill newly
 * allocated arrays, so no method changes its inputs. The static constructor looks up a private
 * field of Image once, and IsPresentImage reads that field through the stored FieldInfo. Coor and
 * Scanner2D are shared instances created when the type initializes; no method in this class reads
 * them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;

using CGDrawLibrary.Coordinates;
using CGDrawLibrary.Scan;

namespace CGDrawLibrary {
    public class CGCulc {
        /// <summary>
        /// Shared instance created when the type initializes; callers reach it as CGCulc.Coor.
        /// </summary>
        public static CoordinatesControl Coor = new CoordinatesControl();

        /// <summary>
        /// Filled by the static constructor with Image's non-public instance field "nativeImage";
        /// IsPresentImage reads an image's value through it.
        /// </summary>
        protected static FieldInfo NativeImageF = null;
        /// <summary>
        /// Shared scanner instance created when the type initializes; callers reach it as
        /// CGCulc.Scanner2D.
        /// </summary>
        public static BasePolyScanner Scanner2D = new BasePolyScanner();

        /// <summary>
        /// The runtime runs a static constructor once, before the class's first use, so
        /// NativeImageF is already set when IsPresentImage runs.
        /// </summary>
        static CGCulc() {
            //オブジェクト情報を取得
            NativeImageF = typeof(Image).GetField("nativeImage", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.SetField);
        }

        /// <summary>
        /// 値を数値単位に丸める
        /// </summary>
        /// <param name="value"></param>
        /// <param name="delta"></param>
        /// <returns></returns>
        public static double RoundValue(double value, double delta) {
            // A zero or negative step returns the value unrounded, so value / delta never divides
            // by zero.
            if (delta <= 0) {
                return value;
            }
            // Counts whole steps, breaking ties away from zero. For example, 7.3 with delta 0.5
            // gives 14.6 steps, rounded to 15, so 7.5. And 0.25 with delta 0.5 gives 0.5 steps,
            // rounded to 1, so 0.5.
            double steps = Math.Round(value / delta, MidpointRounding.AwayFromZero);
            return delta * steps;
        }

        /// <summary>
        /// double値を切り上げてIntで取得
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int ToInt32Ceiling(double value) {
            // Ceiling rounds toward positive infinity: 2.1 gives 3 and -2.9 gives -2.
            // Convert.ToInt32 throws OverflowException outside the int range.
            return Convert.ToInt32(Math.Ceiling(value));
        }

        /// <summary>
        /// 切り捨てた0.5の値を取得
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double GetCenterForIntFloor(double value) {
            // Centre of the unit cell that holds the value: 3.7 gives 3.5 and -0.2 gives -0.5.
            return Math.Floor(value) + 0.5;
        }

        /// <summary>
        /// 間での丸め端数の取得
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double GetDeltaRoundValue(double value) {
            // Signed offset from the nearest integer, within [-0.5, 0.5]. For example, 2.7 rounds
            // to 3, giving -0.3. And 2.5 rounds away from zero to 3, giving -0.5, while -2.5 gives
            // 0.5.
            double rounded = Math.Round(value, MidpointRounding.AwayFromZero);
            return (value - rounded);
        }

        /// <summary>
        /// Bの差分Aを取得
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD3D GetDelta(PointD3D a, PointD3D b) {
            // Returns b minus a, the vector from a to b. SubtractPosition uses the opposite
            // operand order.
            return new PointD3D(b.X - a.X, b.Y - a.Y, b.Z - a.Z);
        }

        /// <summary>
        /// ＡＢそれぞれのサイズを取得
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static SizeD3D GetSize(PointD3D a, PointD3D b) {
            // Absolute per-axis spans, so argument order does not matter: (1,5,0) and (4,2,0) give
            // (3,3,0).
            return new SizeD3D(Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y), Math.Abs(b.Z - a.Z));
        }

        /// <summary>
        /// 座標の中心を取得
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD3D GetCenter(PointD3D a, PointD3D b) {
            // Midpoint per axis.
            return new PointD3D((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
        }

        /// <summary>
        /// サイズの変換係数を取得
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static SizeD3D GetSizeTime(SizeD3D a, SizeD3D b) {
            // Each axis defaults to ratio 1 so that a zero axis in a skips the division.
            double magx = 1;
            double magy = 1;
            double magz = 1;

            // Per-axis ratio b / a. For example, a=(2,0,4) and b=(6,5,2) give (3,1,0.5), where Y
            // stays 1 because a.Y is zero.
            if (a.X != 0) {
                magx = b.X / a.X;
            }
            if (a.Y != 0) {
                magy = b.Y / a.Y;
            }
            if (a.Z != 0) {
                magz = b.Z / a.Z;
            }

            return new SizeD3D(magx, magy, magz);
        }

        /// <summary>
        /// 角度を足す
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static AngleD3D AddAngle(AngleD3D a, AngleD3D b) {
            // Plain per-axis sum; the result is not wrapped into any angle range.
            return new AngleD3D(a.A + b.A, a.B + b.B, a.G + b.G);
        }
        /// <summary>
        /// 角度を引く
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static AngleD3D SubtractAngle(AngleD3D a, AngleD3D b) {
            return new AngleD3D(a.A - b.A, a.B - b.B, a.G - b.G);
        }

        /// <summary>
        /// 座標を足す
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD3D AddPosition(PointD3D a, PointD3D b) {
            return new PointD3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }
        /// <summary>
        /// 座標を足す
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD3D AddPosition(PointD3D a, SizeD3D b) {
            // Treats the size as an offset added to the point.
            return new PointD3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }
        /// <summary>
        /// 座標を足す
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD3D[] AddPosition(PointD3D[] a, PointD3D b) {
            // Fills a new array of the same length; an empty input yields an empty array.
            PointD3D[] ret = new PointD3D[a.Length];

            for (int i = 0; i < a.Length; i++) {
                ret[i] = new PointD3D(a[i].X + b.X, a[i].Y + b.Y, a[i].Z + b.Z);
            }

            return ret;
        }
        /// <summary>
        /// 座標を足す
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD AddPosition2D(PointD a, PointD b) {
            return new PointD(a.X + b.X, a.Y + b.Y);
        }
        /// <summary>
        /// 座標を足す
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD[] AddPosition2D(PointD[] a, PointD b) {
            PointD[] ret = new PointD[a.Length];

            for (int i = 0; i < a.Length; i++) {
                ret[i] = new PointD(a[i].X + b.X, a[i].Y + b.Y);
            }

            return ret;
        }

        /// <summary>
        /// 座標を引く
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD3D SubtractPosition(PointD3D a, PointD3D b) {
            // Returns a minus b, the reverse of GetDelta's b minus a.
            return new PointD3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }
        /// <summary>
        /// 座標を引く
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD SubtractPosition2D(PointD a, PointD b) {
            return new PointD(a.X - b.X, a.Y - b.Y);
        }
        /// <summary>
        /// 座標を引く
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD[] SubtractPosition2D(PointD[] a, PointD b) {
            PointD[] ret = new PointD[a.Length];

            for (int i = 0; i < a.Length; i++) {
                ret[i] = new PointD(a[i].X - b.X, a[i].Y - b.Y);
            }

            return ret;
        }

        /// <summary>
        /// 座標を掛ける
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static PointD3D MultiplyPosition(PointD3D a, PointD3D b) {
            // Per-axis product (a scale), not a dot product.
            return new PointD3D(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
        }
        /// <summary>
        /// サイズを掛ける
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static SizeD3D MultiplySize(SizeD3D a, SizeD3D b) {
            return new SizeD3D(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
        }

        /// <summary>
        /// 値の範囲テスト
        /// </summary>
        /// <param name="objStart"></param>
        /// <param name="objEnd"></param>
        /// <param name="spaceStart"></param>
        /// <param name="nextSpaceStart"></param>
        /// <returns></returns>
        public static bool TestAreaAB(double objStart, double objEnd, double spaceStart, double nextSpaceStart) {
            //---オブジェクトの起点が指定範囲外のとき---
            if (objStart < spaceStart) {
                //---オブジェクトの終点が指定範囲より前のとき---
                if (objEnd < spaceStart) {
                    //範囲外
                    return false;
                }
            } else if (nextSpaceStart <= objStart) {
                //範囲外
                return false;
            }

            //範囲内
            return true;
        }

        /// <summary>
        /// 値が指定範囲内かどうか
        /// </summary>
        /// <param name="objP"></param>
        /// <param name="spaceStart"></param>
        /// <param name="nextSpaceStart"></param>
        /// <returns></returns>
        public static bool TestPInArea(double objP, double spaceStart, double nextSpaceStart) {
            // Half-open range: the start is included and the end excluded. So for ranges [0,10)
            // and [10,20), the value 10 belongs only to the second.
            if (spaceStart <= objP && objP < nextSpaceStart) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 2Dで座標が矩形範囲内かどうか
        /// </summary>
        /// <param name="objP"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static bool TestPInRect(PointD objP, PointD min, PointD max) {
            // Closed on both ends, unlike TestPInArea. If min exceeds max on an axis, no point
            // passes.
            if ((min.X <= objP.X && objP.X <= max.X) && (min.Y <= objP.Y && objP.Y <= max.Y)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 3D form of TestPInRect, with the same inclusive bounds on every axis.
        /// </summary>
        public static bool TestPInRect3D(PointD3D objP, PointD3D min, PointD3D max) {
            if ((min.X <= objP.X && objP.X <= max.X) && (min.Y <= objP.Y && objP.Y <= max.Y) && (min.Z <= objP.Z && objP.Z <= max.Z)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 値を小→大で取得
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="small"></param>
        /// <param name="large"></param>
        public static void GetSmallLarge(int a, int b, out int small, out int large) {
            // Equal inputs take the else branch, so small and large both receive a.
            if (a > b) {
                small = b;
                large = a;
            } else {
                small = a;
                large = b;
            }
        }

        /// <summary>
        /// 配列内の座標の最大、最小を取得
        /// </summary>
        /// <param name="p"></param>
        /// <param name="stidx"></param>
        /// <param name="enidx"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static bool GetMaxMinPosition(PointD3D[] p, int stidx, int enidx, out PointD3D min, out PointD3D max) {
            // Returns false with default outputs when the array is null or enidx is past its last
            // element.
            if (p == null || p.Length <= enidx) {
                min = default(PointD3D);
                max = default(PointD3D);
                return false;
            }

            // Seeding from p[stidx] makes the scan include both ends of the index range.
            min = p[stidx];
            max = p[stidx];
            PointD3D pt;
            int stidxp = stidx + 1;
            // Adding one makes the loop bound inclusive. For example, stidx 1 and enidx 3 seed
            // from p[1], then visit p[2] and p[3].
            int enidxp = enidx + 1;
            // When enidx is not above stidx, only p[stidx] is counted, so min and max are equal.
            if (enidx > stidx) {
                for (int i = stidxp; i < enidxp; i++) {
                    pt = p[i];
                    // Axes are tracked separately, so min and max need not be points in the array.
                    // For example, (1,5,0) and (3,2,0) give min (1,2,0) and max (3,5,0).
                    if (min.X > pt.X) {
                        min.X = pt.X;
                    }
                    if (min.Y > pt.Y) {
                        min.Y = pt.Y;
                    }
                    if (min.Z > pt.Z) {
                        min.Z = pt.Z;
                    }
                    if (max.X < pt.X) {
                        max.X = pt.X;
                    }
                    if (max.Y < pt.Y) {
                        max.Y = pt.Y;
                    }
                    if (max.Z < pt.Z) {
                        max.Z = pt.Z;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 配列内の座標の最大、最小を取得
        /// </summary>
        /// <param name="p"></param>
        /// <param name="stidx"></param>
        /// <param name="enidx"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static bool GetMaxMinPosition(PointD[] p, int stidx, int enidx, out PointD min, out PointD max) {
            // Same checks and inclusive index range as the 3D overload.
            if (p == null || p.Length <= enidx) {
                min = default(PointD);
                max = default(PointD);
                return false;
            }

            min = p[stidx];
            max = p[stidx];
            PointD pt;
            int stidxp = stidx + 1;
            int enidxp = enidx + 1;
            if (enidx > stidx) {
                for (int i = stidxp; i < enidxp; i++) {
                    pt = p[i];
                    // X and Y extremes are tracked independently, as in the 3D overload.
                    if (min.X > pt.X) {
                        min.X = pt.X;
                    }
                    if (min.Y > pt.Y) {
                        min.Y = pt.Y;
                    }
                    if (max.X < pt.X) {
                        max.X = pt.X;
                    }
                    if (max.Y < pt.Y) {
                        max.Y = pt.Y;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Min,Max間の矩形の座標配列を取得
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static PointD3D[] GetRectPoints(PointD3D min, PointD3D max) {
            // Corners run in loop order, so consecutive entries share an edge. Z follows X, so the
            // rectangle lies in the plane through min and max. For example, min (0,0,0) and max
            // (2,1,4) give (0,0,0), (2,0,4), (2,1,4), (0,1,0).
            return new PointD3D[4] { 
                                     min, 
                                     new PointD3D(max.X, min.Y, max.Z),
                                     max, 
                                     new PointD3D(min.X, max.Y, min.Z)
                                   };
        }
        /// <summary>
        /// Min,Max間の矩形の座標配列を取得
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static PointD[] GetRectPoints(PointD min, PointD max) {
            // Same loop order as the 3D overload: min (0,0) and max (2,1) give (0,0), (2,0),
            // (2,1), (0,1).
            return new PointD[4] { 
                                     min, 
                                     new PointD(max.X, min.Y),
                                     max, 
                                     new PointD(min.X, max.Y)
                                   };
        }

        /// <summary>
        /// 矩形の８座標を取得
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static PointD3D[] GetRect8Points(PointD3D min, PointD3D max) {
            // Even indices hold the four corners in GetRectPoints order, and odd indices hold the
            // midpoint of the edge that follows.
            PointD3D[] p = new PointD3D[8];
            // Box centre, which supplies each edge midpoint's middle coordinate. For example, min
            // (0,0,0) and max (4,2,0) give p[1]=(2,0,0), p[3]=(4,1,0), p[5]=(2,2,0) and
            // p[7]=(0,1,0).
            PointD3D center = new PointD3D((min.X + max.X) / 2, (min.Y + max.Y) / 2, (min.Z + max.Z) / 2);

            p[0] = min;
            p[1] = new PointD3D(center.X, min.Y, center.Z);
            p[2] = new PointD3D(max.X, min.Y, max.Z);
            p[3] = new PointD3D(max.X, center.Y, max.Z);
            p[4] = max;
            p[5] = new PointD3D(center.X, max.Y, center.Z);
            p[6] = new PointD3D(min.X, max.Y, min.Z);
            p[7] = new PointD3D(min.X, center.Y, min.Z);

            return p;
        }

        /// <summary>
        /// サイズに合ったMinMax矩形の座標配列を取得
        /// </summary>
        /// <param name="center"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static PointD[] GetRectMinMax2D(PointD3D center, SizeD3D size) {
            // Only X and Y of centre and size are used. For example, centre (10,10) and size (4,6)
            // give (8,7) and (12,13).
            PointD[] minmax = new PointD[2];

            double hsizeX = size.X / 2;
            double hsizeY = size.Y / 2;

            minmax[0] = new PointD(center.X - hsizeX, center.Y - hsizeY);
            minmax[1] = new PointD(center.X + hsizeX, center.Y + hsizeY);

            return minmax;
        }
        /// <summary>
        /// サイズに合ったMinMax矩形の座標配列を取得
        /// </summary>
        /// <param name="center"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static PointD3D[] GetRectMinMax3D(PointD3D center, SizeD3D size) {
            // Entry 0 is centre minus half-size and entry 1 is centre plus half-size. A negative
            // size component swaps them on that axis.
            PointD3D[] minmax = new PointD3D[2];

            double hsizeX = size.X / 2;
            double hsizeY = size.Y / 2;
            double hsizeZ = size.Z / 2;

            minmax[0] = new PointD3D(center.X - hsizeX, center.Y - hsizeY, center.Z - hsizeZ);
            minmax[1] = new PointD3D(center.X + hsizeX, center.Y + hsizeY, center.Z + hsizeZ);

            return minmax;
        }

        /// <summary>
        /// 始点角度、終点角度、刻み角度で円を描く座標配列を取得
        /// </summary>
        /// <param name="center"></param>
        /// <param name="size"></param>
        /// <param name="strang"></param>
        /// <param name="endang"></param>
        /// <param name="deltaang"></param>
        /// <returns></returns>
        public static PointD3D[] GetPolygonPoints(PointD3D center, SizeD3D size, double strang, double endang, double deltaang) {
            //---角度の計算---
            double ang = strang * Math.PI / 180;
            // Degrees to radians for the end angle and the step.
            double ange = endang * Math.PI / 180;
            double dang = deltaang * Math.PI / 180;
            PointD3D[] ps = null;
            // The step count rounds to the nearest whole step, and the loop below stops before
            // index cnt, so the end angle itself is not emitted. For example, 0 to 360 by 90 gives
            // 4 points, at 0, 90, 180 and 270 degrees.
            int cnt = Convert.ToInt32(Math.Round((ange - ang) / dang));
            // When start and end round to the same step, the method returns null instead of an
            // empty array.
            if (cnt == 0) {
                return ps;
            }
            // Only the count is made positive to size the array; the stepping below still uses
            // dang with its own sign.
            if (cnt < 0) {
                cnt = -cnt;
            }
            ps = new PointD3D[cnt];
            //---縦横の長さの半分---
            double hsizeX = size.X * 0.5;
            double hsizeY = size.Y * 0.5;
            //---配列の計算---
            double a;
            double s;
            double c;
            for (int i = 0; i < cnt; i++) {
                a = ang + dang * i;
                s = Math.Sin(a);
                c = Math.Cos(a);
                // Y uses -sin, so increasing angles turn counterclockwise when screen Y grows
                // downward. Every point takes centre.Z. For example, centre (0,0) and size (4,2)
                // at 90 degrees give about (0,-1).
                ps[i] = new PointD3D((c * hsizeX) + center.X, (-s * hsizeY) + center.Y, center.Z);
            }

            return ps;
        }

        /// <summary>
        /// objの大きさが全てrange内に収まっている大きさになるための最大倍率の
        /// 縦横比を維持した上での倍率を取得します。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public static double GetMagnificationForWithinRange(SizeD obj, SizeD range) {
            //range内の大きさにするための倍率
            double wmag = range.Width / obj.Width;
            // Each ratio would make one dimension exactly fill the range.
            double hmag = range.Height / obj.Height;

            //オブジェクトがrange内で一番大きくなる倍率
            double mag;
            // For positive sizes this picks the smaller ratio, so both dimensions fit. For
            // example, obj (200,100) and range (400,100) give wmag 2 and hmag 1. Then 100 * 2
            // exceeds 100, so mag is 1.
            if (wmag > hmag) {
                //幅に占める割合が大きく
                //magを縦横比が維持される倍率にする
                if ((obj.Height * wmag) > range.Height) {
                    mag = hmag;
                } else {
                    mag = wmag;
                }
            } else {
                //高さに占める割合が大きく
                //magを縦横比が維持される倍率にする
                if ((obj.Width * hmag) > range.Width) {
                    mag = wmag;
                } else {
                    mag = hmag;
                }
            }

            return mag;
        }

        /// <summary>
        /// 画像オブジェクトのネイティブイメージが存在するかを確認
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        public static bool IsPresentImage(Image img) {
            // Reads the image's native GDI+ handle through the reflected private field.
            IntPtr nativeImage = (IntPtr)NativeImageF.GetValue(img);
            // A zero handle means the Image wraps no native image, so it is reported absent.
            if (nativeImage == IntPtr.Zero) {
                return false;
            }
            return true;
        }
    }
}
