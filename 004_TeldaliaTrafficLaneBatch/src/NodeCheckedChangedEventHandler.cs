namespace Teldalia.TrafficLane.Batch
{
    /// <summary>
    /// フォルダツリーのノードチェック変更イベントハンドラ
    /// </summary>
    public delegate void NodeCheckedChangedEventHandler(
       object sender,
       NodeCheckedChangedEventArgs e);
}
