namespace Teldalia.TrafficLane.Batch
{
    /// <summary>
    /// 呼出元への印刷指示イベントハンドラ
    /// </summary>
    public delegate  void RequestInfEventHandler(
       object sender,
       RequestInfEventArgs e);
}
