namespace Teldalia.TrafficLane.Checker.Model.Enum
{
    /// <summary>
    /// 区画線の色 (the batch passes 0 none, 1 white, 2 yellow)
    /// </summary>
    public enum LineColor
    {
        None = 0,
        White = 1,
        Orange = 2,
    }
}
