namespace CGDrawLibrary{
    /// <summary>
    /// 3次元サイズを格納する構造体です
    /// </summary>
    public struct SizeD3D {
        /// <summary>
        /// サイズのX座標成分
        /// </summary>
        public double X;
        /// <summary>
        /// サイズのY座標成分
        /// </summary>
        public double Y;
        /// <summary>
        /// サイズのZ座標成分
        /// </summary>
        public double Z;

        /// <summary>
        /// サイズ構造体の新しいインスタンスを初期化します
        /// </summary>
        /// <param name="x">サイズの水平成分</param>
        /// <param name="y">垂直成分</param>
        /// <param name="z">ページから見た奥行</param>
        public SizeD3D(double x, double y, double z) {
            // These are extents and nothing here prevents negative components. CGCulc.GetSize
            // produces only non-negative ones.
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        /// <summary>
        /// SizeD3Dを座標値に変換
        /// </summary>
        /// <returns></returns>
        public PointD3D ToPointD3D() {
            return new PointD3D(X, Y, Z);
        }

        /// <summary>
        /// SizeD3Dを2次元に変換
        /// </summary>
        /// <returns></returns>
        public SizeD To2D() {
            return new SizeD(X, Y);
        }

        /// <summary>
        /// どれの要素も0であるならば、true を返します
        /// </summary>
        public bool IsEmpty() {
            // These are exact zero tests, as in PointD3D.IsEmpty.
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
        /// X、Y、Z座標の値を含む文字列表現を作成します。
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            return string.Format("({0},{1},{2})", X, Y, Z);
        }

        /// <summary>
        /// This is a static mutable field, not readonly, so assigning it or its components changes
        /// it for every caller.
        /// </summary>
        public static SizeD3D One = new SizeD3D(1,1,1);
    }
}
