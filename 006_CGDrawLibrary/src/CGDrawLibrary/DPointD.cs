namespace CGDrawLibrary
{
    /// <summary>
    /// 現座標と目標座標を格納します
    /// </summary>
    public struct DPointD {
        /// <summary>
        /// 現在の座標
        /// </summary>
        PointD p1;
        /// <summary>
        /// 現在の座標
        /// </summary>
        public PointD P1 {
            // Because DPointD and PointD are structs, P1.X = v does not compile. Assign a whole
            // PointD to P1 instead.
            get { return p1; }
            set { p1 = value; }
        }
        /// <summary>
        /// 目標座標
        /// </summary>
        PointD p2;
        /// <summary>
        /// 最終の座標
        /// </summary>
        public PointD P2 {
            get { return p2; }
            set { p2 = value; }
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public DPointD(PointD p1, PointD p2) {
            // p1 holds the current point and p2 holds the target point, which is the meaning the
            // type documentation gives them.
            this.p1 = p1;
            this.p2 = p2;
        }
    }
}
