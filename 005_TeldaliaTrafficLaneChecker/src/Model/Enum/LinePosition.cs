namespace Teldalia.TrafficLane.Checker.Model.Enum
{
    /// <summary>
    /// 区画線の位置 (ToString() is the template file prefix)
    /// </summary>
    public enum LinePosition
    {
        None,
        Left,
        Right,
        Both,
    }
}
