namespace Teldalia.TrafficLane.Batch
{
    /// <summary>
    /// メインフォアグラウンド終了イベントハンドラ
    /// </summary>
    public delegate void  EndMainBatchEventHandler(
      object sender,
      EndMainBatchEventArgs e);
}
