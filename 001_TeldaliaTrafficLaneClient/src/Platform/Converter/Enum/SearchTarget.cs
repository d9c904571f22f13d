namespace Teldalia.TrafficLane.Client.Platform.Converter.Enum
{
    /// <summary>
    /// SearchTargetToBooleanConverter が扱う列挙型です（メンバーを名指しする呼び出し元はありません）。
    /// </summary>
    public enum SearchTarget
    {
    }
}
