using System.Drawing;

namespace CGDrawLibrary {
    /// <summary>
    /// 2次元の座標を格納する構造体です
    /// </summary>
    public struct PointD {
        /// <summary>
        /// X座標
        /// </summary>
        public double X;
        /// <summary>
        /// Y座標
        /// </summary>
        public double Y;

        /// <summary>
        /// 原点(0,0)
        /// </summary>
        public static readonly PointD Empty = new PointD();

        /// <summary>
        /// PointDのインスタンスを初期化します
        /// </summary>
        /// <param name="x">点のx座標</param>
        /// <param name="y">点のy座標</param>
        public PointD(double x, double y) {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// PointからPointDを初期化します
        /// </summary>
        /// <param name="p"></param>
        public PointD(Point p) {
            this.X = p.X;
            this.Y = p.Y;
        }

        /// <summary>
        /// PointDからPointD3D(Z=0)に型キャストされます
        /// </summary>
        /// <param name="p"></param>
        public static explicit operator PointD3D(PointD p) {
            return new PointD3D(p.X, p.Y, 0);
        }
    }
}
