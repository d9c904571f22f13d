namespace CGDrawLibrary {
    /// <summary>
    /// 2次元サイズを格納する構造体です
    /// </summary>
    public struct SizeD {
        /// <summary>
        /// 幅
        /// </summary>
        public double Width;
        /// <summary>
        /// 高さ
        /// </summary>
        public double Height;

        /// <summary>
        /// サイズ構造体の新しいインスタンスを初期化します
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        public SizeD(double width, double height) {
            this.Width = width;
            this.Height = height;
        }
    }
}
