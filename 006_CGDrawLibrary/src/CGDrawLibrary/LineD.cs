/*
 * Holds a 2D line segment in double coordinates, along with a cached bounding box and a line
 * equation, and uses them for hit testing, moving, resizing and angle queries. Every constructor
 * and every mutating method ends in SetLine, which is the one place that refreshes the bounds,
 * slope and intercept, and the flags telling which axis the equation is solved for. The hit tests
 * IsOnMouseXY and IsOnLine read only those cached values, so they stay consistent only while the
 * ends change through SetLine. Because LineD is a struct, mutating methods change only the copy
 * they are called on.
 */
using System;


using System.Drawing;

using CGDrawLibrary;



namespace CGDrawLibrary
{
    /// <summary>
    /// Double型の線を表現する構造体
    /// </summary>
    public struct LineD
    {
        #region フィールド

        /// <summary>
        /// Segment ends as given; their order is kept, and SetInRadius uses it to decide which new
        /// end goes where.
        /// </summary>
        private PointD p1;
        private PointD p2;
        private double width;
        /// <summary>
        /// Axis-aligned bounds of the two ends, refreshed by each SetLine call and used to clamp
        /// and range-check in the hit tests.
        /// </summary>
        private double minX;
        private double maxX;
        private double minY;
        private double maxY;
        /// <summary>
        /// Slope and intercept of the equation solved for the base axis: y = k*x + b when isXBase
        /// is true, otherwise x = k*y + b; they keep their previous values when SetLine finds both
        /// ends equal.
        /// </summary>
        private double k;
        private double b;
        /// <summary>
        /// True when the horizontal extent is at least the vertical one, which keeps |k| at most 1
        /// and avoids dividing by a zero or smaller difference.
        /// </summary>
        private bool isXBase;
        /// <summary>
        /// False only when both ends coincide; the hit tests then return false straight away.
        /// </summary>
        private bool isLine;
        /// <summary>
        /// Index values stored for callers through the properties; no method of this struct reads
        /// them.
        /// </summary>
        private int objIndex;
        private int subObjIndex;

        #endregion


        #region プロパティ

        public PointD P1
        {
            get
            {
                return this.p1;
            }
        }

        public PointD P2
        {
            get
            {
                return this.p2;
            }
        }

        public double Width
        {
            get
            {
                return this.width;
            }
        }

        public double K
        {
            get
            {
                return this.k;
            }
        }

        public double B
        {
            get
            {
                return this.b;
            }
        }

        public bool IsXBase
        {
            get
            {
                return this.isXBase;
            }
        }

        public bool IsLine
        {
            get
            {
                return this.isLine;
            }
        }

        public int ObjIndex
        {
            get
            {
                return this.objIndex;
            }
            set
            {
                this.objIndex = value;
            }
        }

        public int SubObjIndex
        {
            get
            {
                return this.subObjIndex;
            }
            set
            {
                this.subObjIndex = value;
            }
        }

        public double MinX
        {
            get
            {
                return this.minX;
            }
        }

        public double MaxX
        {
            get
            {
                return this.maxX;
            }
        }

        public double MinY
        {
            get
            {
                return this.minY;
            }
        }

        public double MaxY
        {
            get
            {
                return this.maxY;
            }
        }

        #endregion


        #region コンストラクタ

        /// <summary>
        /// LineD
        /// </summary>
        /// <param name="p1">p1</param>
        /// <param name="p2">p2</param>
        /// <param name="width">線の幅</param>
        public LineD(Point p1, Point p2, double width)
        {
            // A struct constructor must assign every field before it may call an instance method,
            // so all fields get defaults here and SetLine then overwrites them from the two
            // points.
            this.p1 = PointD.Empty;
            this.p2 = PointD.Empty;
            this.width = 1;
            this.minX = 0;
            this.maxX = 0;
            this.minY = 0;
            this.maxY = 0;
            this.k = 0;
            this.b = 0;
            this.isXBase = true;
            this.isLine = false;
            this.objIndex = 0;
            this.subObjIndex = 0;

            SetLine(p1, p2, width);
        }

        /// <summary>
        /// LineD
        /// </summary>
        /// <param name="p1">p1</param>
        /// <param name="p2">p2</param>
        /// <param name="width">line's width</param>
        public LineD(PointD p1, PointD p2, double width)
        {
            this.p1 = PointD.Empty;
            this.p2 = PointD.Empty;
            this.width = 1;
            this.minX = 0;
            this.maxX = 0;
            this.minY = 0;
            this.maxY = 0;
            this.k = 0;
            this.b = 0;
            this.isXBase = true;
            this.isLine = false;
            this.objIndex = 0;
            this.subObjIndex = 0;

            SetLine(p1, p2, width);
        }

        /// <summary>
        /// 直線の傾きを与えて線を作成
        /// </summary>
        /// <param name="k">線の傾き</param>
        /// <param name="isXBase">trueなら、dx=1、falseならdy=1</param>
        /// <param name="p">始点</param>
        /// <param name="width">線の幅</param>
        public LineD(double k, bool isXBase, PointD p, double width)
        {
            this.p1 = PointD.Empty;
            this.p2 = PointD.Empty;
            this.width = 1;
            this.minX = 0;
            this.maxX = 0;
            this.minY = 0;
            this.maxY = 0;
            this.k = 0;
            this.b = 0;
            this.isXBase = true;
            this.isLine = false;
            this.objIndex = 0;
            this.subObjIndex = 0;

            // The second point is derived from p with Geometry.AddByDxy using a unit step on the
            // base axis and k on the other: offsets (1, k) when isXBase is true, (k, 1) otherwise.
            PointD pa = p;
            PointD pb = PointD.Empty;

            double dx = 1;
            double dy = 1;

            if (isXBase == true)
            {
                dy = k * dx;
            }
            else
            {
                dx = k * dy;
            }

            pb = Geometry.AddByDxy(pa, dx, dy);

            // SetLine derives k, b and isXBase anew from the two points, so the stored values come
            // from the points rather than being copied from the arguments.
            SetLine(pa, pb, width);
        }

        #endregion


        #region メソッド

        /// <summary>
        /// LineD
        /// </summary>
        /// <param name="p1">p1</param>
        /// <param name="p2">p2</param>
        /// <param name="width">線の幅</param>
        public void SetLine(Point p1, Point p2, double width)
        {
            // Integer points are converted to PointD and handled by the double overload.
            SetLine(new PointD(p1), new PointD(p2), width);
        }

        /// <summary>
        /// LineD
        /// </summary>
        /// <param name="p1">p1</param>
        /// <param name="p2">p2</param>
        /// <param name="width">線の幅</param>
        public void SetLine(PointD p1, PointD p2, double width = 1)
        {
            try
            {
                this.p1 = p1;
                this.p2 = p2;
                this.width = width;

                #region Minmax

                // Ends are sorted per axis so min is never above max, whatever order p1 and p2
                // come in.
                if (this.p1.X <= this.p2.X)
                {
                    this.minX = this.p1.X;
                    this.maxX = this.p2.X;
                }
                else
                {
                    this.minX = this.p2.X;
                    this.maxX = this.p1.X;
                }
                if (this.p1.Y <= this.p2.Y)
                {
                    this.minY = this.p1.Y;
                    this.maxY = this.p2.Y;
                }
                else
                {
                    this.minY = this.p2.Y;
                    this.maxY = this.p1.Y;
                }

                #endregion

                // Differences from p1 to p2; swapping the ends negates both and leaves k and b
                // unchanged.
                double x = this.p2.X - this.p1.X;
                double y = this.p2.Y - this.p1.Y;

                #region 把握

                // The axis with the larger extent becomes the base; a tie, including both
                // differences being zero, picks the x base. Example: (0,0) to (4,2) gives k = 0.5
                // and b = 0, meaning y = 0.5x.
                if (Math.Abs(x) - Math.Abs(y) >= 0)
                {
                    this.isXBase = true;

                    // Both ends are equal: the segment is marked as not a line, and the method
                    // returns with k and b untouched.
                    if (x == 0)
                    {
                        this.isLine = false;
                        return;
                    }

                    this.k = y / x;
                    this.b = this.p1.Y - (this.p1.X * this.k);
                }
                else
                {
                    // Steep case, solved for x. Example: (1,0) to (2,4) gives k = 1/4 = 0.25 and b
                    // = 1, meaning x = 0.25y + 1.
                    this.isXBase = false;

                    if (y == 0)
                    {
                        this.isLine = false;
                        return;
                    }

                    this.k = x / y;
                    this.b = this.p1.X - (this.p1.Y * this.k);
                }

                #endregion

                this.isLine = true;
            }//try
            finally
            {
            }

            return;
        }

        /// <summary>
        /// 点がマウスポインタの辺上にあるかを評価する
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <returns>点がマウスポインタの辺上にあるか</returns>
        public bool IsOnMouseXY(int x, int y)
        {
            bool result = false;

            try
            {
                double ox;
                double oy;
                double x2 = 0;
                double y2 = 0;

                // 線の幅を計算して、最小と最大を調整
                double dnow;

                // A degenerate segment has no usable equation, so it never reports a hit.
                if (this.isLine == false)
                {
                    return result;
                }

                // Only the base coordinate of the mouse is clamped into the segment's range, so
                // past an end the test measures from that end point, giving a circular area around
                // it.
                if (this.isXBase == true)
                {
                    x2 = x;

                    if (x2 < this.minX)
                    {
                        x2 = this.minX;
                    }

                    if (x2 > this.maxX)
                    {
                        x2 = this.maxX;
                    }
                }
                else
                {
                    y2 = y;

                    if (y2 < this.minY)
                    {
                        y2 = this.minY;
                    }

                    if (y2 > this.maxY)
                    {
                        y2 = this.maxY;
                    }
                }

                // The tolerance is half the width plus half a pixel: width 3 gives 2, and width 0
                // still gives 0.5.
                dnow = this.width / 2 + 0.5;

                // 線の上の点を、上記調整後の値による線上の点を取得
                if (this.isXBase == true)
                {
                    // Point on the line at the clamped base coordinate.
                    oy = (this.k * x2) + this.b;
                    ox = x2;
                }
                else
                {
                    ox = (this.k * y2) + this.b;
                    oy = y2;
                }

                // 線上の点との差を取得
                double sagaX;
                double sagaY;

                // Offset from the mouse to that line point. Inside the range it runs only along
                // the non-base axis, so it is the vertical or horizontal gap rather than the
                // perpendicular one; past an end it is the distance to that end.
                if (this.isXBase == true)
                {
                    sagaX = x - x2;
                    sagaY = y - oy;
                }
                else
                {
                    sagaX = x - ox;
                    sagaY = y - y2;
                }

                // Squared values are compared, so no square root is needed. Example: (0,0)-(10,0)
                // with width 3: mouse (5,2) gives 4 <= 4, a hit; (12,0) is clamped to x = 10 and
                // gives 4, a hit; (13,0) gives 9, a miss.
                if (sagaX * sagaX + sagaY * sagaY <= dnow * dnow)
                {
                    result = true;
                }
            }//try
            finally
            {
            }

            return result;
        }

        /// <summary>
        /// 同点がオブジェクト上に存在するか否か
        /// </summary>
        /// <param name="p">p</param>
        /// <returns>同点がオブジェクト上に存在するか否か</returns>
        public bool IsOnLine(PointD p)
        {
            bool result = false;

            try
            {
                if (this.isLine == false)
                {
                    return result;
                }

                // The equation's value and the point are both rounded to two decimals, midpoint
                // away from zero, so tiny floating error still matches; the point must also lie
                // within the bounding box. Example: (0,0)-(3,1) has k = 1/3; (1.5, 0.503) rounds
                // to 0.50 on both sides and counts, while (1.5, 0.52) does not.
                if (this.isXBase == true)
                {
                    if (Math.Round((k * p.X) + b, 2, MidpointRounding.AwayFromZero) == Math.Round(p.Y, 2, MidpointRounding.AwayFromZero) &&
                        IsYinMinAndMax(p.Y) == true && IsXinMinAndMax(p.X) == true)
                    {
                        result = true;
                    }
                }
                else
                {
                    // Same test with the equation solved for x from y.
                    if (Math.Round((k * p.Y) + b, 2, MidpointRounding.AwayFromZero) == Math.Round(p.X, 2, MidpointRounding.AwayFromZero) &&
                        IsYinMinAndMax(p.Y) == true && IsXinMinAndMax(p.X) == true)
                    {
                        result = true;
                    }
                }
            }//try
            finally
            {
            }

            return result;
        }

        /// <summary>
        /// Xは辺上か
        /// </summary>
        /// <param name="x">x</param>
        /// <returns>Xは辺上か</returns>
        public bool IsXinMinAndMax(double x)
        {
            bool result = false;

            // Inclusive bounds, so the ends themselves count; a vertical segment has minX equal to
            // maxX and accepts only that x.
            if (this.minX <= x && x <= this.maxX)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Yは辺上か
        /// </summary>
        /// <param name="y">y</param>
        /// <returns>Yは辺上か</returns>
        public bool IsYinMinAndMax(double y)
        {
            bool result = false;

            if (this.minY <= y && y <= this.maxY)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 指定Pointで指定されている値だけ移動
        /// </summary>
        /// <param name="deltaP">x相対移動、y相対移動を指定したPoint</param>
        public void MoveByDeltaPoint(PointD deltaP)
        {
            // Both ends get the same shift, and SetLine rebuilds the cached values with the same
            // width; the slope stays the same while b and the bounds move.
            PointD pa = this.p1;
            PointD pb = this.p2;

            pa.X += deltaP.X;
            pa.Y += deltaP.Y;
            pb.X += deltaP.X;
            pb.Y += deltaP.Y;

            SetLine(pa, pb, this.width);
        }

        /// <summary>
        /// 線の中心座標をpに移動する
        /// </summary>
        /// <param name="p">移動したい座標を指定</param>
        public void MoveToPoint(PointD p)
        {
            // The shift is the target minus the centre that Geometry.GetMiddleP gives for the
            // current ends, then applied through MoveByDeltaPoint.
            PointD pMe = Geometry.GetMiddleP(this.p1, this.p2);
            PointD delta = p;

            // 移動先の座標から、中心座標を引いて移動量を求める
            delta.X = delta.X - pMe.X;
            delta.Y = delta.Y - pMe.Y;

            MoveByDeltaPoint(delta);
        }


        /// <summary>
        /// 線分の中心を中心として、
        /// 中心から両端までの距離がrとなる線分に置き換える
        /// </summary>
        /// <param name="r">中心から端までの距離</param>
        public void SetInRadius(double r)
        {
            // A direction along the line with a unit base component, (1, k) or (k, 1), is scaled
            // to length r by dividing by its own length. Example: k = 0.75 with isXBase gives (1,
            // 0.75) of length 1.25; r = 5 makes r1 = 4 and the offset (4, 3).
            PointD pMe = Geometry.GetMiddleP(p1, p2);
            double dx = 1;
            double dy = 1;

            if (isXBase == true)
            {
                dy = dx * k;
            }
            else
            {
                dx = dy * k;
            }

            double hyotei = Math.Sqrt(dx * dx + dy * dy);
            double r1 = r / hyotei;

            dx = dx * r1;
            dy = dy * r1;

            PointD pH = PointD.Empty;
            PointD pE = PointD.Empty;

            // The end offset in the positive base direction takes p2's role when p1 was lower on
            // that axis, so the ends keep their original order along the line.
            if (isXBase == true)
            {
                if (p1.X < p2.X)
                {
                    pE = Geometry.AddByDxy(pMe, dx, dy);
                    pH = Geometry.AddByDxy(pMe, - dx, -dy);
                }
                else
                {
                    pH = Geometry.AddByDxy(pMe, dx, dy);
                    pE = Geometry.AddByDxy(pMe, -dx, -dy);
                }
            }
            else
            {
                // Recomputes dx from the scaled dy; the result equals the already scaled dx.
                dx = dy * k;

                if (p1.Y < p2.Y)
                {
                    pE = Geometry.AddByDxy(pMe, dx, dy);
                    pH = Geometry.AddByDxy(pMe, -dx, -dy);
                }
                else
                {
                    pH = Geometry.AddByDxy(pMe, dx, dy);
                    pE = Geometry.AddByDxy(pMe, -dx, -dy);
                }
            }

            // The new ends straddle the old centre at distance r each, so the segment's length
            // becomes 2r.
            SetLine(pH, pE, this.width);
        }

        /// <summary>
        /// 線の角度(度)を取得する
        /// </summary>
        /// <returns>線の角度(度)</returns>
        public double GetKakudo()
        {
            double kaku = 0;
            double dx = 0;
            double dy = 0;

            // The direction passed to Geometry.GetArcTan always has a positive base component, so
            // the angle depends only on k and the base, not on which end is p1; the factor 180/π
            // turns radians into degrees.
            if (this.isXBase == true)
            {
                dx = 1;
                dy = this.k * dx;
                kaku = (Geometry.GetArcTan(dx, dy) * 180 / Math.PI);
            }
            else
            {
                dy = 1;
                dx = this.k * dy;
                kaku = (Geometry.GetArcTan(dx, dy) * 180 / Math.PI);
            }

            return kaku;
        }
        #endregion
    }
}
