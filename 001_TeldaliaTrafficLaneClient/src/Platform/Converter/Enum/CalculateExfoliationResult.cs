namespace Teldalia.TrafficLane.Client.Platform.Converter.Enum
{
    /// <summary>
    /// 剥離率の診断結果です。Good から NG までの値は CheckService の診断基準配列の添字です。
    /// </summary>
    public enum CalculateExfoliationResult
    {
        Good = 0,
        Warning = 1,
        NG = 2,
        LineDetectionFailed,
    }
}
