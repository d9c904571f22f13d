using OpenCvSharp;

namespace Teldalia.TrafficLane.Checker.Extension
{
    /// <summary>
    /// <see cref="OpenCvSharp"/>の拡張メソッド定義クラスです
    /// </summary>
    public static class OpenCvExtension
    {
        /// <summary>
        /// 線分の長さを算出します
        /// </summary>
        /// <param name="line"></param>
        /// <returns>単位はpx</returns>
        public static double Length(this LineSegmentPoint line)
        {
            // Euclidean distance, for example (0,0)-(3,4) gives 5.
            return line.P1.DistanceTo(line.P2);
        }
    }
}
