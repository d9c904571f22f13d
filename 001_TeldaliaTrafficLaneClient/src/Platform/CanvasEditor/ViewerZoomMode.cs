namespace Teldalia.TrafficLane.Client.Platform.CanvasEditor
{
    /// <summary>
    /// 画像の表示倍率の決め方です。
    /// </summary>
    public enum ViewerZoomMode
    {
        /// <summary>全体表示（表示領域に収まる倍率）</summary>
        AllView,

        /// <summary>縮尺 1（等倍）</summary>
        MagOne,

        /// <summary>幅にあわせる</summary>
        WidthFit,

        /// <summary>高さにあわせる</summary>
        HeightFit,
    }
}
