/*
 * Draws the selected rectangle, its corner handles and up to two labels on a transparent canvas
 * laid over a sibling Image, and sizes both at a zoom of 2 to the power ScaleExponent. The
 * selection is kept in image pixel coordinates and converted on each Redraw by the ratio of canvas
 * size to image pixel size. Setting MainCanvas hooks the canvas mouse events, the Image's Source
 * changes and the ancestor ScrollViewer's ScrollChanged, then applies the zoom mode; fit modes
 * refit on viewport resizes until Magnifying or Reducing switches to free zoom. In RectEdit mode,
 * drags move or resize the rectangle inside the image, and RectEdited fires once when a drag ends
 * with a changed rectangle. Drawing, sizing and zoom steps re-run themselves on the editor's
 * dispatcher when called from another thread.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Teldalia.TrafficLane.Client.Platform.CanvasEditor.Event;

namespace Teldalia.TrafficLane.Client.Platform.CanvasEditor
{
    /// <summary>
    /// 画像の上のキャンバスに選択中の矩形とラベルを描き、表示倍率を変えるエディタです。
    /// </summary>
    /// <remarks>
    /// <para>画像は、キャンバスと同じパネルにある Image（View が Source をバインドします）が表示します。
    /// エディタはその Image とキャンバスを表示倍率の大きさにし、キャンバスを画像の上に重ねます。
    /// 矩形は画像のピクセル座標で受け取り、表示倍率にあわせて描きます。</para>
    /// <para>ViewModel ごとに別のエディタが作られます (NonShared)。UI スレッドで作られる DispatcherObject なので、
    /// ViewModel の DispatcherObject としても使われます。</para>
    /// </remarks>
    [Export(typeof(ICanvasEditor))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ImageCanvasEditor : DispatcherObject, ICanvasEditor, INotifyPropertyChanged
    {
        /// <summary>
        /// 拡大・縮小 1 回あたりの倍率の指数 (2 の 0.25 乗 ≒ 1.19 倍)
        /// </summary>
        private const double ZoomStep = 0.25;

        /// <summary>
        /// 倍率の指数の範囲 (1/16 倍から 16 倍)
        /// </summary>
        private const double MaxScaleExponent = 4;

        /// <summary>
        /// ハンドルの大きさ
        /// </summary>
        private const double HandleSize = 8;

        /// <summary>
        /// 矩形の最小の大きさ (ピクセル)
        /// </summary>
        private const double MinimumRectSize = 4;

        /// <summary>
        /// Image の Source の変更を知るための記述子
        /// </summary>
        private static readonly DependencyPropertyDescriptor ImageSourceDescriptor = DependencyPropertyDescriptor.FromProperty(Image.SourceProperty, typeof(Image));

        /// <summary>
        /// Null until the View sets MainCanvas. Drawing and zoom methods return early while it is
        /// null.
        /// </summary>
        private Canvas mainCanvas;
        /// <summary>
        /// Attach sets this to the first Image among the children of the canvas's parent Panel.
        /// ApplyScale resizes it.
        /// </summary>
        private Image image;
        /// <summary>
        /// Nearest ScrollViewer above the canvas. Its viewport is the area that the fit modes fill.
        /// </summary>
        private ScrollViewer scrollViewer;
        /// <summary>
        /// Selection in image pixel coordinates, null when nothing is selected. MouseMove replaces
        /// it during a drag.
        /// </summary>
        private Rect? selectedRect;
        /// <summary>
        /// AllView has no case of its own in ApplyZoomMode, so it takes the default branch, the
        /// smaller of the width and height fits.
        /// </summary>
        private ViewerZoomMode zoomMode = ViewerZoomMode.AllView;
        private ControlEditMode editMode;
        /// <summary>
        /// Zoom as a base-2 exponent: 0 is 1x, 1 is 2x and -1 is 0.5x.
        /// </summary>
        private double scaleExponent;

        /// <summary>
        /// 拡大・縮小で倍率を指定しているか（表示領域の大きさが変わってもあわせ直さない）
        /// </summary>
        private bool isFreeZoom;

        private Color handleBorderColor = Colors.Black;
        private Color selectedRectBorderColor = Colors.Red;
        private Color labelBackColor = Colors.White;
        private Color labelBackColor2 = Colors.White;
        private ControlLabelAlignment labelAlignment;
        /// <summary>
        /// Label texts are never null, because the setters turn null into empty. An empty text adds
        /// no label.
        /// </summary>
        private string labelText = string.Empty;
        private string labelText2 = string.Empty;

        /// <summary>
        /// ドラッグ中の操作（null はドラッグしていない）
        /// </summary>
        private DragKind? dragKind;

        /// <summary>
        /// Mouse position on the canvas and the pixel rectangle at drag start. Each MouseMove
        /// measures from these, so rounding does not accumulate, and EndDrag compares the result
        /// against dragStartRect.
        /// </summary>
        private Point dragStartPoint;
        private Rect dragStartRect;

        /// <summary>
        /// ドラッグの種類です。
        /// </summary>
        private enum DragKind
        {
            /// <summary>
            /// Stored as the Tag of the rectangle body and of each handle. MouseLeftButtonDown
            /// reads the pressed element's Tag to choose the drag.
            /// </summary>
            Move,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
        }

        /// <inheritdoc />
        public event EventHandler<RectEditedEventArgs> RectEdited;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public Canvas MainCanvas
        {
            get => mainCanvas;
            set
            {
                // For the same canvas nothing is done, so its handlers are not removed and its
                // drawing is not cleared.
                if (ReferenceEquals(mainCanvas, value))
                {
                    return;
                }

                // The old canvas is unhooked and cleared before the new one is hooked, so the old
                // one no longer drives drags.
                Detach();
                mainCanvas = value;
                Attach();
            }
        }

        /// <inheritdoc />
        public ControlEditMode EditMode
        {
            get => editMode;
            set
            {
                editMode = value;
                Redraw();
            }
        }

        /// <inheritdoc />
        public ViewerZoomMode ZoomMode
        {
            get => zoomMode;
            set
            {
                // 同じモードでも、選択が変わった後などにあわせ直すため毎回適用する
                zoomMode = value;
                // Choosing a mode leaves free zoom, so later image or viewport changes refit
                // again.
                isFreeZoom = false;
                ApplyZoomMode();
            }
        }

        /// <summary>
        /// 表示倍率の 2 を底とする指数 (0 が等倍。DoubleToStringConverter で "x1.00" の形にして表示します)
        /// </summary>
        public double ScaleExponent
        {
            get => scaleExponent;
            // Raises PropertyChanged on every assignment, even with an unchanged value. ApplyScale
            // sets it before checking for a canvas or image, so the shown zoom updates even when
            // nothing can be resized.
            private set
            {
                scaleExponent = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public Color HandleBorderColor
        {
            get => handleBorderColor;
            set
            {
                handleBorderColor = value;
                Redraw();
            }
        }

        /// <inheritdoc />
        public Color SelectedRectBorderColor
        {
            get => selectedRectBorderColor;
            set
            {
                selectedRectBorderColor = value;
                Redraw();
            }
        }

        /// <inheritdoc />
        public Color LabelBackColor
        {
            get => labelBackColor;
            set
            {
                labelBackColor = value;
                Redraw();
            }
        }

        /// <inheritdoc />
        public Color LabelBackColor2
        {
            get => labelBackColor2;
            set
            {
                labelBackColor2 = value;
                Redraw();
            }
        }

        /// <inheritdoc />
        public ControlLabelAlignment LabelAlignment
        {
            get => labelAlignment;
            set
            {
                labelAlignment = value;
                Redraw();
            }
        }

        /// <inheritdoc />
        public string LabelText
        {
            get => labelText;
            set
            {
                labelText = value ?? string.Empty;
                Redraw();
            }
        }

        /// <inheritdoc />
        public string LabelText2
        {
            get => labelText2;
            set
            {
                labelText2 = value ?? string.Empty;
                Redraw();
            }
        }

        /// <summary>
        /// 表示している画像のピクセル数（画像が無い場合は null）
        /// </summary>
        private Size? ImagePixelSize
        {
            get
            {
                // A BitmapSource's Width depends on its DPI, so its pixel counts are used. Other
                // ImageSource kinds fall back to Width and Height.
                switch (image?.Source)
                {
                    case BitmapSource bitmap:
                        return new Size(bitmap.PixelWidth, bitmap.PixelHeight);
                    case ImageSource source:
                        return new Size(source.Width, source.Height);
                    default:
                        return null;
                }
            }
        }

        /// <inheritdoc />
        public void SetSelected(Rect? rect)
        {
            selectedRect = rect;
            // Clearing dragKind abandons a drag in progress, so a later MouseMove cannot overwrite
            // the new selection.
            dragKind = null;
            Redraw();
        }

        /// <inheritdoc />
        public void SetCanvasSize(double width, double height)
        {
            // From another thread, re-runs synchronously on the editor's dispatcher and returns.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(() => SetCanvasSize(width, height));
                return;
            }

            if (mainCanvas == null)
            {
                return;
            }

            // The canvas size is the displayed image size. ToDisplay and MouseMove derive their
            // pixel-to-canvas ratio from it.
            mainCanvas.Width = width;
            mainCanvas.Height = height;
            Redraw();
        }

        /// <inheritdoc />
        public void Magnifying()
        {
            Zoom(ZoomStep);
        }

        /// <inheritdoc />
        public void Reducing()
        {
            Zoom(-ZoomStep);
        }

        /// <summary>
        /// 倍率の指数を変えて表示します。
        /// </summary>
        /// <param name="step">指数の増減</param>
        private void Zoom(double step)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(() => Zoom(step));
                return;
            }

            isFreeZoom = true;
            // Clamped to ±4. From 3.875, Magnifying gives min(4, 4.125) = 4, which is 16x. From 0,
            // Reducing gives -0.25, about 0.84x.
            ApplyScale(Math.Max(-MaxScaleExponent, Math.Min(MaxScaleExponent, ScaleExponent + step)));
        }

        /// <summary>
        /// 表示倍率の決め方に従って倍率を求め、表示します。
        /// </summary>
        private void ApplyZoomMode()
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(ApplyZoomMode);
                return;
            }

            var pixelSize = ImagePixelSize;
            // With no canvas or no positive image size there is nothing to fit, and ScaleExponent
            // stays as it was.
            if (mainCanvas == null || pixelSize == null || pixelSize.Value.Width <= 0 || pixelSize.Value.Height <= 0)
            {
                return;
            }

            // 表示領域はスクロールビューアの表示部分（無ければ画像を置いたパネル）
            var host = (FrameworkElement)scrollViewer ?? mainCanvas.Parent as FrameworkElement;
            // When the viewport is not yet measured (0), this falls back to the host's
            // ActualWidth. The host is the ScrollViewer itself if there is one, otherwise the
            // canvas's parent, and the value is 0 if neither exists.
            var viewWidth = scrollViewer != null && scrollViewer.ViewportWidth > 0 ? scrollViewer.ViewportWidth : host?.ActualWidth ?? 0;
            var viewHeight = scrollViewer != null && scrollViewer.ViewportHeight > 0 ? scrollViewer.ViewportHeight : host?.ActualHeight ?? 0;

            var widthScale = viewWidth / pixelSize.Value.Width;
            var heightScale = viewHeight / pixelSize.Value.Height;

            // For a 2000x1000 image in a 1000x800 viewport, widthScale is 0.5 and heightScale is
            // 0.8. WidthFit uses 0.5, HeightFit uses 0.8, and other modes use the smaller, 0.5, so
            // the whole image fits.
            var scale = zoomMode switch
            {
                ViewerZoomMode.MagOne => 1D,
                ViewerZoomMode.WidthFit => widthScale,
                ViewerZoomMode.HeightFit => heightScale,
                _ => Math.Min(widthScale, heightScale),
            };

            // 表示領域がまだ配置されていない場合は等倍
            if (scale <= 0 || double.IsNaN(scale) || double.IsInfinity(scale))
            {
                scale = 1D;
            }

            // Converted to a base-2 exponent, so scale 0.5 becomes -1. Unlike Zoom, no ±4 clamp is
            // applied here.
            ApplyScale(Math.Log(scale, 2));
        }

        /// <summary>
        /// 画像とキャンバスを指定した倍率の大きさにします。
        /// </summary>
        /// <param name="exponent">倍率の 2 を底とする指数</param>
        private void ApplyScale(double exponent)
        {
            ScaleExponent = exponent;

            var pixelSize = ImagePixelSize;
            if (mainCanvas == null || image == null || pixelSize == null)
            {
                return;
            }

            var scale = Math.Pow(2, exponent);
            // Stretch.Fill makes the Image draw at exactly the computed size. Exponent -1 on a
            // 2000x1000 image gives 1000x500.
            image.Stretch = Stretch.Fill;
            image.Width = pixelSize.Value.Width * scale;
            image.Height = pixelSize.Value.Height * scale;

            // View が Image の SizeChanged で同じ大きさを設定し直す
            SetCanvasSize(image.Width, image.Height);
        }

        /// <summary>
        /// キャンバスと、同じパネルの Image、外側のスクロールビューアのイベントを登録します。
        /// </summary>
        private void Attach()
        {
            if (mainCanvas == null)
            {
                return;
            }

            // If the parent is not a Panel or holds no Image, image stays null. ApplyScale then
            // does nothing and no rectangle is drawn, since ImagePixelSize is null.
            image = (mainCanvas.Parent as Panel)?.Children.OfType<Image>().FirstOrDefault();
            scrollViewer = FindAncestor<ScrollViewer>(mainCanvas);

            // 画像の上に重ね、左上をそろえる
            Panel.SetZIndex(mainCanvas, 1);
            mainCanvas.HorizontalAlignment = HorizontalAlignment.Left;
            mainCanvas.VerticalAlignment = VerticalAlignment.Top;
            // A transparent brush, unlike a null one, makes empty areas of the canvas
            // hit-testable.
            mainCanvas.Background = Brushes.Transparent;
            // Clips the parts of corner handles and labels that extend past the image edge.
            mainCanvas.ClipToBounds = true;
            mainCanvas.MouseLeftButtonDown += MainCanvasMouseLeftButtonDown;
            mainCanvas.MouseMove += MainCanvasMouseMove;
            mainCanvas.MouseLeftButtonUp += MainCanvasMouseLeftButtonUp;
            mainCanvas.LostMouseCapture += MainCanvasLostMouseCapture;

            if (image != null)
            {
                image.HorizontalAlignment = HorizontalAlignment.Left;
                image.VerticalAlignment = VerticalAlignment.Top;
                // Paired with RemoveValueChanged in Detach, so each Source change triggers one
                // refit while attached.
                ImageSourceDescriptor.AddValueChanged(image, ImageSourceChanged);
            }

            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged += ScrollViewerScrollChanged;
            }

            // Fits at once in case the Image already has a Source.
            ApplyZoomMode();
        }

        /// <summary>
        /// 登録したイベントを外します。
        /// </summary>
        private void Detach()
        {
            if (mainCanvas != null)
            {
                mainCanvas.MouseLeftButtonDown -= MainCanvasMouseLeftButtonDown;
                mainCanvas.MouseMove -= MainCanvasMouseMove;
                mainCanvas.MouseLeftButtonUp -= MainCanvasMouseLeftButtonUp;
                mainCanvas.LostMouseCapture -= MainCanvasLostMouseCapture;
                // The drawing is removed from the old canvas. The new canvas is drawn when
                // ApplyZoomMode resizes it through SetCanvasSize.
                mainCanvas.Children.Clear();
            }

            if (image != null)
            {
                ImageSourceDescriptor.RemoveValueChanged(image, ImageSourceChanged);
            }

            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged -= ScrollViewerScrollChanged;
            }

            image = null;
            scrollViewer = null;
        }

        /// <summary>
        /// 表示する画像が変わったら、表示倍率の決め方に従って大きさをあわせます。
        /// </summary>
        private void ImageSourceChanged(object sender, EventArgs e)
        {
            // After Magnifying or Reducing, the exponent is kept and applied to the new image's
            // size. Otherwise the current mode fits it anew.
            if (isFreeZoom)
            {
                ApplyScale(ScaleExponent);
            }
            else
            {
                ApplyZoomMode();
            }
        }

        /// <summary>
        /// 表示領域の大きさが変わったら、あわせるモードの場合は倍率を求め直します。
        /// </summary>
        private void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Free zoom and MagOne do not depend on the viewport size, so these events are
            // ignored.
            if (isFreeZoom || zoomMode == ViewerZoomMode.MagOne)
            {
                return;
            }

            // Only viewport resizes refit. Plain scrolling changes offsets, not the viewport size.
            if (e.ViewportWidthChange != 0 || e.ViewportHeightChange != 0)
            {
                ApplyZoomMode();
            }
        }

        /// <summary>
        /// 選択中の矩形、ハンドル、ラベルを描き直します。
        /// </summary>
        private void Redraw()
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(Redraw);
                return;
            }

            if (mainCanvas == null)
            {
                return;
            }

            // Shapes are rebuilt from scratch on every call.
            mainCanvas.Children.Clear();

            var displayRect = ToDisplay(selectedRect);
            if (displayRect == null)
            {
                return;
            }

            var r = displayRect.Value;
            // Outside RectEdit the rectangle is drawn without handles or move cursor, and presses
            // on it are ignored.
            var isEditable = editMode == ControlEditMode.RectEdit;

            var rectangle = new Rectangle
            {
                Width = r.Width,
                Height = r.Height,
                Stroke = new SolidColorBrush(selectedRectBorderColor),
                StrokeThickness = 2,
                // 枠の内側もドラッグできるよう透明で塗る
                Fill = Brushes.Transparent,
                Cursor = isEditable ? Cursors.SizeAll : null,
                Tag = DragKind.Move,
            };
            Canvas.SetLeft(rectangle, r.Left);
            Canvas.SetTop(rectangle, r.Top);
            mainCanvas.Children.Add(rectangle);

            if (isEditable)
            {
                AddHandle(r.TopLeft, DragKind.TopLeft, Cursors.SizeNWSE);
                AddHandle(r.TopRight, DragKind.TopRight, Cursors.SizeNESW);
                AddHandle(r.BottomLeft, DragKind.BottomLeft, Cursors.SizeNESW);
                AddHandle(r.BottomRight, DragKind.BottomRight, Cursors.SizeNWSE);
            }

            AddLabels(r);
        }

        /// <summary>
        /// 矩形の角にハンドルを置きます。
        /// </summary>
        private void AddHandle(Point center, DragKind kind, Cursor cursor)
        {
            var handle = new Rectangle
            {
                Width = HandleSize,
                Height = HandleSize,
                Stroke = new SolidColorBrush(handleBorderColor),
                StrokeThickness = 1.5,
                Fill = Brushes.White,
                Cursor = cursor,
                Tag = kind,
            };
            // Centered on the corner: an 8-unit handle at (100, 50) spans 96–104 horizontally and
            // 46–54 vertically.
            Canvas.SetLeft(handle, center.X - HandleSize / 2);
            Canvas.SetTop(handle, center.Y - HandleSize / 2);
            mainCanvas.Children.Add(handle);
        }

        /// <summary>
        /// 矩形の上に、位置ラベルと 2 つ目のラベルを並べて置きます（上に余白が無い場合は矩形の内側）。
        /// </summary>
        private void AddLabels(Rect r)
        {
            // Not hit-testable, so presses fall through to the rectangle or handles under the
            // labels.
            var panel = new StackPanel { Orientation = Orientation.Horizontal, IsHitTestVisible = false };
            AddLabel(panel, labelText, labelBackColor);
            AddLabel(panel, labelText2, labelBackColor2);
            // When both texts are empty, no labels are added.
            if (panel.Children.Count == 0)
            {
                return;
            }

            // Measured with unlimited space to get its natural size before placing it.
            panel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var size = panel.DesiredSize;

            // For a rectangle from 100 to 300 with 80-wide labels, Right gives 220, Center gives
            // 100 + 60 = 160, and Left gives 100.
            var left = labelAlignment switch
            {
                ControlLabelAlignment.Right => r.Right - size.Width,
                ControlLabelAlignment.Center => r.Left + (r.Width - size.Width) / 2,
                _ => r.Left,
            };
            // The labels go above the rectangle when there is room. With top 10 and label height
            // 25 the result would be -15, so they go inside at 10.
            var top = r.Top - size.Height >= 0 ? r.Top - size.Height : r.Top;

            // Left is clamped at 0, so a wide Right or Center label near the left edge stays on
            // the canvas.
            Canvas.SetLeft(panel, Math.Max(0, left));
            Canvas.SetTop(panel, top);
            mainCanvas.Children.Add(panel);
        }

        /// <summary>
        /// 文言があればラベルを加えます。文字色は背景の明るさで白か黒にします。
        /// </summary>
        private static void AddLabel(Panel panel, string text, Color backColor)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // Integer weighted luminance from 0 to 255. Pure red gives 76245 / 1000 = 76, below
            // 128, so the text is white. White gives 255, so the text is black.
            var brightness = (backColor.R * 299 + backColor.G * 587 + backColor.B * 114) / 1000;
            panel.Children.Add(new Border
            {
                Background = new SolidColorBrush(backColor),
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(4, 0, 4, 0),
                Child = new TextBlock
                {
                    Text = text,
                    FontSize = 16,
                    FontWeight = FontWeights.Bold,
                    Foreground = brightness < 128 ? Brushes.White : Brushes.Black,
                },
            });
        }

        /// <summary>
        /// ドラッグを始めます（RectEdit モードで、矩形かハンドルを押したとき）。
        /// </summary>
        private void MainCanvasMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts only in RectEdit with a selection, and only when the pressed element's Tag is
            // a DragKind: the rectangle body or a handle.
            if (editMode != ControlEditMode.RectEdit || selectedRect == null || !((e.OriginalSource as FrameworkElement)?.Tag is DragKind kind))
            {
                return;
            }

            dragKind = kind;
            dragStartPoint = e.GetPosition(mainCanvas);
            dragStartRect = selectedRect.Value;
            // Capture keeps MouseMove and MouseLeftButtonUp arriving even when the pointer leaves
            // the canvas.
            mainCanvas.CaptureMouse();
            // Stops the press from also acting on outer elements.
            e.Handled = true;
        }

        /// <summary>
        /// ドラッグ中は矩形を動かして描き直します。
        /// </summary>
        private void MainCanvasMouseMove(object sender, MouseEventArgs e)
        {
            var pixelSize = ImagePixelSize;
            // Does nothing unless a drag is in progress, an image is shown and the canvas is
            // sized. The size check avoids dividing by zero.
            if (dragKind == null || pixelSize == null || mainCanvas.Width <= 0 || mainCanvas.Height <= 0)
            {
                return;
            }

            // キャンバスの移動量を画像のピクセルに直す
            var point = e.GetPosition(mainCanvas);
            // Scales the canvas delta to image pixels and rounds to whole pixels. For a 2000-pixel
            // image on a 1000-wide canvas, a move of 15.3 gives round(30.6) = 31.
            var dx = Math.Round((point.X - dragStartPoint.X) * pixelSize.Value.Width / mainCanvas.Width);
            var dy = Math.Round((point.Y - dragStartPoint.Y) * pixelSize.Value.Height / mainCanvas.Height);

            var start = dragStartRect;
            var left = start.Left;
            var top = start.Top;
            var right = start.Right;
            var bottom = start.Bottom;

            switch (dragKind.Value)
            {
                case DragKind.Move:
                    // 画像の外には出さない
                    dx = Math.Max(-start.Left, Math.Min(pixelSize.Value.Width - start.Right, dx));
                    dy = Math.Max(-start.Top, Math.Min(pixelSize.Value.Height - start.Bottom, dy));
                    left += dx;
                    right += dx;
                    top += dy;
                    bottom += dy;
                    break;
                case DragKind.TopLeft:
                    // A corner drag moves only that corner's two edges. Each edge keeps
                    // MinimumRectSize (4 pixels) from the opposite edge and stops at the image
                    // border, so with Right 100, dragging Left to 120 clamps it to 96.
                    left = Math.Max(0, Math.Min(right - MinimumRectSize, left + dx));
                    top = Math.Max(0, Math.Min(bottom - MinimumRectSize, top + dy));
                    break;
                case DragKind.TopRight:
                    right = Math.Min(pixelSize.Value.Width, Math.Max(left + MinimumRectSize, right + dx));
                    top = Math.Max(0, Math.Min(bottom - MinimumRectSize, top + dy));
                    break;
                case DragKind.BottomLeft:
                    left = Math.Max(0, Math.Min(right - MinimumRectSize, left + dx));
                    bottom = Math.Min(pixelSize.Value.Height, Math.Max(top + MinimumRectSize, bottom + dy));
                    break;
                case DragKind.BottomRight:
                    right = Math.Min(pixelSize.Value.Width, Math.Max(left + MinimumRectSize, right + dx));
                    bottom = Math.Min(pixelSize.Value.Height, Math.Max(top + MinimumRectSize, bottom + dy));
                    break;
            }

            // Rect built from two corners orders the edges itself, and the clamps above already
            // keep left below right and top below bottom.
            selectedRect = new Rect(new Point(left, top), new Point(right, bottom));
            // Redraws live during the drag. RectEdited waits until the drag ends.
            Redraw();
        }

        /// <summary>
        /// ドラッグを終え、矩形が変わっていれば RectEdited を通知します。
        /// </summary>
        private void MainCanvasMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (dragKind == null)
            {
                return;
            }

            EndDrag();
            // Stops the release from also acting on outer elements.
            e.Handled = true;
        }

        /// <summary>
        /// マウスのキャプチャを失ったら（ウィンドウの切り替えなど）、そこでドラッグを終えます。
        /// </summary>
        private void MainCanvasLostMouseCapture(object sender, MouseEventArgs e)
        {
            if (dragKind != null)
            {
                EndDrag();
            }
        }

        /// <summary>
        /// Ends a drag from either a button release or a lost capture. RectEdited carries the final
        /// pixel rectangle and fires only if it differs from the one at drag start, so a click
        /// without movement raises nothing.
        /// </summary>
        private void EndDrag()
        {
            // Cleared before releasing capture, because ReleaseMouseCapture raises
            // LostMouseCapture, whose handler then sees no drag and does not end it twice.
            dragKind = null;
            if (mainCanvas.IsMouseCaptured)
            {
                mainCanvas.ReleaseMouseCapture();
            }

            if (selectedRect != null && selectedRect.Value != dragStartRect)
            {
                RectEdited?.Invoke(this, new RectEditedEventArgs { Value = selectedRect.Value });
            }
        }

        /// <summary>
        /// 画像のピクセル座標の矩形を、キャンバスの座標に直します。
        /// </summary>
        private Rect? ToDisplay(Rect? rect)
        {
            var pixelSize = ImagePixelSize;
            // Returns null when nothing is selected, there is no image size, or the canvas has no
            // explicit Width or Height yet (NaN until SetCanvasSize).
            if (rect == null || pixelSize == null || pixelSize.Value.Width <= 0 || pixelSize.Value.Height <= 0
                || double.IsNaN(mainCanvas.Width) || double.IsNaN(mainCanvas.Height))
            {
                return null;
            }

            // Separate x and y ratios, which are equal under ApplyScale. On a 2000x1000 image
            // shown on a 1000x500 canvas, the pixel rect (200, 100, 400, 300) becomes (100, 50,
            // 200, 150).
            var sx = mainCanvas.Width / pixelSize.Value.Width;
            var sy = mainCanvas.Height / pixelSize.Value.Height;
            var r = rect.Value;
            return new Rect(r.X * sx, r.Y * sy, r.Width * sx, r.Height * sy);
        }

        /// <summary>
        /// 論理ツリーを上にたどり、指定した型の要素を探します。
        /// </summary>
        private static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            // Walks logical parents only and returns the nearest match, or null if there is none.
            for (var parent = LogicalTreeHelper.GetParent(element); parent != null; parent = LogicalTreeHelper.GetParent(parent))
            {
                if (parent is T found)
                {
                    return found;
                }
            }

            return null;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
