namespace CGDrawLibrary {
    /// <summary>
    /// 角度を格納する
    /// </summary>
    public struct AngleD3D {
        /// <summary>
        /// X軸の角度
        /// </summary>
        public double A;
        /// <summary>
        /// Y軸の角度
        /// </summary>
        public double B;
        /// <summary>
        /// Z軸の角度
        /// </summary>
        public double G;

        /// <summary>
        /// 3次元角度構造体の新しいインスタンスを初期化します
        /// </summary>
        /// <param name="a">X軸の角度</param>
        /// <param name="b">Y軸の角度</param>
        /// <param name="g">Z軸の角度</param>
        public AngleD3D(double a, double b, double g) {
            // The units are whatever the caller uses, since AddAngle and SubtractAngle combine the
            // raw values with no degree or radian conversion.
            this.A = a;
            this.B = b;
            this.G = g;
        }

        /// <summary>
        /// どれの要素も0であるならば、true を返します
        /// </summary>
        public bool IsEmpty() {
            // These are exact zero tests, so an angle of a full turn such as 360 does not count as
            // empty.
            if (this.A != 0) {
                return false;
            }
            if (this.B != 0) {
                return false;
            }
            if (this.G != 0) {
                return false;
            }
            return true;
        }
    }
}
