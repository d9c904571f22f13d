namespace Teldalia.TrafficLane.Client.Platform.ViewModel
{
    /// <summary>
    /// DialogService が View に渡す ViewModel の規約です。Data を設定してから Initialize を呼びます。
    /// </summary>
    public interface IViewModelStrategy
    {
        object Data { get; set; }

        void Initialize();
    }
}
