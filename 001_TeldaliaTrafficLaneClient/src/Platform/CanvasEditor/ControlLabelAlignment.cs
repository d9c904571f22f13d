/*
 * Sets where the label row sits horizontally over the selected rectangle.
 */
namespace Teldalia.TrafficLane.Client.Platform.CanvasEditor
{
    /// <summary>
    /// 選択中の矩形に付けるラベルの位置です。
    /// </summary>
    public enum ControlLabelAlignment
    {
        Left,
        Right,
        Center,
    }
}
