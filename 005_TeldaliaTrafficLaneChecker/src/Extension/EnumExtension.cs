/*
 * Maps lane line positions and colors to the sides to check and to one-character Japanese labels.
 * GetTargets yields the sides a position covers, and the two Format methods turn nullable enum
 * values into label text, throwing for null or any value they do not list.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Extension
{
    /// <summary>
    /// <see cref="System.Enum"/>の拡張メソッド定義クラスです
    /// </summary>
    public static class EnumExtension
    {
        /// <summary>
        /// 同一車線内の対象となる君数性を取得します
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<LinePosition> GetTargets(this LinePosition position)
        {
            // Left yields only Left and Right yields only Right; a value that is neither yields
            // both, Left first.
            if (position != LinePosition.Right)
            {
                yield return LinePosition.Left;
            }

            if (position != LinePosition.Left)
            {
                yield return LinePosition.Right;
            }
        }


        /// <summary>
        /// 列挙型<see cref="LinePosition"/>に適した日本語表記を取得します
        /// </summary>
        /// <returns></returns>
        public static string Format(this LinePosition? position)
        {
            switch (position)
            {
                case LinePosition.Left:
                    return "左";
                case LinePosition.Right:
                    return "右";
                default:
                    // Null also lands here, so callers must pass a position that has a value.
                    throw new System.NotSupportedException($"Formatting {position} is not supported.");
            }
        }

        /// <summary>
        /// 列挙型<see cref="LineColor"/>に適した日本語表記を取得します
        /// </summary>
        /// <returns></returns>
        public static string Format(this LineColor? color)
        {
            switch (color)
            {
                case LineColor.White:
                    return "白";
                case LineColor.Orange:
                    return "黄";
                default:
                    // Null lands here too, as for positions.
                    throw new System.NotSupportedException($"Formatting {color} is not supported.");
            }
        }
    }
}
