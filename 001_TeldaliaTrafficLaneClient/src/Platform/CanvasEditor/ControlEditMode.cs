namespace Teldalia.TrafficLane.Client.Platform.CanvasEditor
{
    /// <summary>
    /// キャンバスの編集モードです。
    /// </summary>
    public enum ControlEditMode
    {
        /// <summary>表示のみ</summary>
        None,

        /// <summary>選択中の矩形をドラッグで移動、ハンドルで大きさを変更</summary>
        RectEdit,
    }
}
