using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Teldalia.TrafficLane.Client.Platform.CanvasEditor.Event;

namespace Teldalia.TrafficLane.Client.Platform.CanvasEditor
{
    /// <summary>
    /// 画像の上のキャンバスに、選択中の矩形とラベルを描き、表示倍率を変えるエディタです。
    /// ViewModel ごとに一つ作られます。
    /// </summary>
    public interface ICanvasEditor
    {
        /// <summary>
        /// RectEdit モードで矩形が編集されたとき（値は画像のピクセル座標）
        /// </summary>
        event EventHandler<RectEditedEventArgs> RectEdited;

        /// <summary>
        /// 描画先のキャンバスです。View が設定します。同じパネルにある Image が表示する画像の上に重ねます。
        /// </summary>
        Canvas MainCanvas { get; set; }

        /// <summary>
        /// 編集モード
        /// </summary>
        ControlEditMode EditMode { get; set; }

        /// <summary>
        /// 表示倍率の決め方
        /// </summary>
        ViewerZoomMode ZoomMode { get; set; }

        /// <summary>
        /// ハンドルのボーダー色
        /// </summary>
        Color HandleBorderColor { get; set; }

        /// <summary>
        /// 選択中の矩形のボーダー色
        /// </summary>
        Color SelectedRectBorderColor { get; set; }

        /// <summary>
        /// ラベルの背景色
        /// </summary>
        Color LabelBackColor { get; set; }

        /// <summary>
        /// 2 つ目のラベルの背景色
        /// </summary>
        Color LabelBackColor2 { get; set; }

        /// <summary>
        /// ラベルの位置
        /// </summary>
        ControlLabelAlignment LabelAlignment { get; set; }

        /// <summary>
        /// ラベルの文言
        /// </summary>
        string LabelText { get; set; }

        /// <summary>
        /// 2 つ目のラベルの文言
        /// </summary>
        string LabelText2 { get; set; }

        /// <summary>
        /// 選択中の矩形を設定します（画像のピクセル座標。null で選択なし）。
        /// </summary>
        /// <param name="rect">矩形</param>
        void SetSelected(Rect? rect);

        /// <summary>
        /// 画像の表示サイズを設定します。キャンバスをこの大きさにして描き直します。
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        void SetCanvasSize(double width, double height);

        /// <summary>
        /// 拡大します。
        /// </summary>
        void Magnifying();

        /// <summary>
        /// 縮小します。
        /// </summary>
        void Reducing();
    }
}
