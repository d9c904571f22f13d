namespace Teldalia.TrafficLane.Batch
{
    /// <summary>
    /// 処理区分
    /// </summary>
    public enum NodeFolderType
    {
        /// <summary>
        /// 対象外
        /// </summary>
        Non,
        /// <summary>
        /// 写真印刷
        /// </summary>
        Photo,
        /// <summary>
        /// 台帳印刷
        /// </summary>
        Check,
        /// <summary>
        /// AIリスト取込
        /// </summary>
        Ai
    }

    /// <summary>
    /// 実行ステータス
    /// </summary>
    public enum NodeFolderStatuses
    {
        /// <summary>
        /// 対象外
        /// </summary>
        Non,
        /// <summary>
        /// 待機中
        /// </summary>
        Waiting,
        /// <summary>
        /// 実行中
        /// </summary>
        Started,
        /// <summary>
        /// 中断
        /// </summary>
        Canceled,
        /// <summary>
        /// 正常終了
        /// </summary>
        Success,
        /// <summary>
        /// エラー
        /// </summary>
        Error
    }
}
