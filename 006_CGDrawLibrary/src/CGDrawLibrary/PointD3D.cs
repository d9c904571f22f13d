using System;
using System.Drawing;

namespace CGDrawLibrary {
	/// <summary>
	/// 3次元の座標を格納する構造体です
	/// </summary>
	public struct PointD3D {
        /// <summary>
        /// X座標
        /// </summary>
        public double X;
        /// <summary>
        /// Y座標
        /// </summary>
        public double Y;
        /// <summary>
        /// Z座標
        /// </summary>
        public double Z;

        /// <summary>
        /// PointD3DからPointDに暗に型キャストされます
        /// </summary>
        /// <param name="p"></param>
        public static implicit operator PointD(PointD3D p) {
            // Z is dropped without notice. PointD3D values passed where a PointD is expected lose
            // depth.
            return new PointD(p.X, p.Y);
        }

        /// <summary>
        /// PointD3DからPointFに暗に型キャストされます
        /// </summary>
        /// <param name="p"></param>
        public static implicit operator PointF(PointD3D p) {
            // This narrows to float, so large or very precise coordinates lose digits, as GDI+
            // drawing calls require.
            return new PointF(Convert.ToSingle(p.X), Convert.ToSingle(p.Y));
        }

        /// <summary>
        /// PointD3Dのインスタンスを初期化します
        /// </summary>
        /// <param name="x">点のx座標</param>
        /// <param name="y">点のy座標</param>
        /// <param name="z">点のz座標</param>
        public PointD3D(double x, double y, double z) {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        /// <summary>
        /// PointDを座標として格納
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(PointD value) {
            this.X = value.X;
            this.Y = value.Y;
            // Z is reset to 0, so any earlier depth is discarded.
            this.Z = 0;
        }
        /// <summary>
        /// PointDで値を取得
        /// </summary>
        /// <returns></returns>
        public PointD To2D() {
            return new PointD(this.X, this.Y);
        }

        /// <summary>
        /// 四捨五入したPointを取得
        /// </summary>
        /// <returns></returns>
        public Point ToPointRound() {
            // Midpoints round away from zero: 2.5 gives 3 and -2.5 gives -3. Values outside the
            // int range make Convert.ToInt32 throw.
            return new Point(Convert.ToInt32(Math.Round(this.X, MidpointRounding.AwayFromZero)),
                Convert.ToInt32(Math.Round(this.Y, MidpointRounding.AwayFromZero)));
        }

        /// <summary>
        /// どれの要素も0であるならば、true を返します
        /// </summary>
        public bool IsEmpty() {
            // These are exact comparisons, so a tiny rounding residue such as 1e-17 counts as not
            // empty.
            if (this.X != 0) {
                return false;
            }
            if (this.Y != 0) {
                return false;
            }
            if (this.Z != 0) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 座標内容を文字列化して返す。デバッグ用
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            return string.Format("({0},{1},{2})", X, Y, Z);
        }
    }
}
