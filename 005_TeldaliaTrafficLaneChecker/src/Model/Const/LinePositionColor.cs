/*
 * Holds the fixed opaque WPF drawing colors for the left and right lane lines. ToColor picks one
 * by position and falls back to opaque white for any other value.
 */
namespace Teldalia.TrafficLane.Checker.Model.Const
{
    using Teldalia.TrafficLane.Checker.Model.Enum;
    using System.Windows.Media;

    public class LinePositionColor
    {
        public static Color Left { get => left;}
        public static Color Right { get => right;}
        static Color left = Color.FromArgb(255, 0, 0, 255);
        static Color right = Color.FromArgb(255, 255, 100, 200);
        public static Color ToColor(LinePosition position)
        {
            switch (position)
            {
                case LinePosition.Left:
                    return left;
                case LinePosition.Right:
                    return right;
                default:
                    return Color.FromRgb(255, 255, 255);
            }
        }
    }
}
