namespace Teldalia.TrafficLane.RateOfExfoliation
{
    /// <summary>
    /// 白線色抽出モード
    /// </summary>
    public enum IdentifyingColorModes
    {
        /// <summary>
        /// 指定なし
        /// </summary>
        Non,
        /// <summary>
        /// 白線色抽出
        /// </summary>
        White,
        /// <summary>
        /// 黄線色抽出
        /// </summary>
        Yellow,
        /// <summary>
        /// 青線色抽出
        /// </summary>
        Blue,
    }
}
