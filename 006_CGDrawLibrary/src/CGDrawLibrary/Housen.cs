using CGDrawLibrary.Coordinates;

namespace CGDrawLibrary {
    /// <summary>
    /// 複数に分かれたオブジェクトの表示番号を配列保存
    /// </summary>
    public struct Housen {
        /// <summary>
        /// 座標の中が横方向の表示番号
        /// </summary>
        public short HX;
        /// <summary>
        /// 座標の中が縦方向の表示番号
        /// </summary>
        public short HY;
        /// <summary>
        /// 座標の中が奥行方向の表示番号
        /// </summary>
        public short HZ;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="hx"></param>
        /// <param name="hy"></param>
        /// <param name="hz"></param>
        public Housen(short hx, short hy, short hz) {
            // The indices are stored as short, so they are limited to -32768..32767.
            this.HX = hx;
            this.HY = hy;
            this.HZ = hz;
        }
    }
}
