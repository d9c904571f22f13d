namespace Teldalia.TrafficLane.Client.Platform.ViewModel
{
    /// <summary>
    /// 画面を閉じた後に結果値を返す ViewModel です。
    /// </summary>
    public interface IHasResultViewModel
    {
        object Result { get; }
    }
}
