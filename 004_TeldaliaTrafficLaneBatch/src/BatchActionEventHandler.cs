namespace Teldalia.TrafficLane.Batch
{
    /// <summary>
    ///  バッチ処理ステータス変更イベントハンドラ
    /// </summary>
    public delegate void BatchActionEventHandler(
       object sender,
       BatchActionEventArgs e);
}
