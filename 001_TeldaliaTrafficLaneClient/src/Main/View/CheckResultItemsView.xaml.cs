/*
 * Code-behind for the check-result list window. On load, it gives the canvas to the view model's
 * editor and builds the shortcut-key map from the CheckResultItems element. Key-down runs the
 * mapped control's action and highlights it until key-up. List selection is mirrored into
 * SelectedEntities, and closing the window disposes the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Client.Main.ViewModel;
using Teldalia.TrafficLane.Client.ViewSettings;

namespace Teldalia.TrafficLane.Client.Main.View
{
    /// <summary>
    /// 診断結果一覧画面です（<see cref="CheckResultItemsViewModel"/> の View）。
    /// 画像と選択中の矩形を表示し、位置・色・診断結果の修正、削除、前後の移動をショートカットキーでも行えます。
    /// </summary>
    public partial class CheckResultItemsView : Window
    {
        /// <summary>
        /// ショートカットキーと操作するコントロール
        /// </summary>
        private Dictionary<Key, ShortcutKeyInfo> shortcutKeys = new Dictionary<Key, ShortcutKeyInfo>();

        public CheckResultItemsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext may be null or of another type, so each handler that uses this property
        /// checks for null.
        /// </summary>
        private CheckResultItemsViewModel ViewModel => DataContext as CheckResultItemsViewModel;

        /// <summary>
        /// キャンバスをエディタに渡し、ショートカットキーを読み込みます。
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel?.CanvasEditor != null)
            {
                // Without a view model or an editor, the canvas stays unassigned and the window
                // still opens.
                viewModel.CanvasEditor.MainCanvas = canvasImage;
            }

            // キーは ShortcutKeyForView.skc（プログラムのフォルダ）に保存され、無ければ表示中のキーで作られます
            shortcutKeys = ShortcutKeyInfo.MakeDicShortcutKeyInfo(CheckResultItems);
            ShortcutKeyInfo.SetLabelsVisible(shortcutKeys, true);
        }

        /// <summary>
        /// 閉じたら画像を解放します。
        /// </summary>
        private void WindowClosed(object sender, EventArgs e)
        {
            ViewModel?.Dispose();
        }

        /// <summary>
        /// 画像の表示サイズが変わったら、キャンバスをその大きさにします。
        /// </summary>
        private void ImageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The rendered ActualWidth and ActualHeight are used rather than the bitmap's pixel
            // size, so the canvas covers exactly the area the image occupies on screen.
            ViewModel?.CanvasEditor?.SetCanvasSize(imageResult.ActualWidth, imageResult.ActualHeight);
        }

        /// <summary>
        /// 一覧の複数選択を ViewModel に伝えます（削除は選択したすべてに行います）。
        /// </summary>
        private void ListBoxItemsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The list is cleared and refilled from SelectedItems on every change, so
            // SelectedEntities always matches the whole multi-selection. OfType skips any entry
            // that is not a CheckResultItem.
            viewModel.SelectedEntities.Clear();
            foreach (var item in listBoxItems.SelectedItems.OfType<CheckResultItem>())
            {
                viewModel.SelectedEntities.Add(item);
            }

            // 選択された項目を見えるところへ
            if (listBoxItems.SelectedItem != null)
            {
                // With several items selected, SelectedItem is the first of them.
                listBoxItems.ScrollIntoView(listBoxItems.SelectedItem);
            }
        }

        /// <summary>
        /// ショートカットキーのコントロールを操作し、強調表示します。
        /// </summary>
        private void WindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 修飾キーとの組み合わせや、読み込み中・修正中は操作しない
            if (Keyboard.Modifiers != ModifierKeys.None || ViewModel?.IsBusy == true)
            {
                return;
            }

            // The action only counts as handled when a mapped action ran. Unmapped keys still
            // reach the focused control.
            if (ShortcutKeyInfo.DoAction(shortcutKeys, e.Key))
            {
                ShortcutKeyInfo.SetActive(shortcutKeys, e.Key, true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// キーを離したら強調表示を戻します。
        /// </summary>
        private void WindowPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // This runs for every key without the modifier or busy checks, so a highlight set on
            // key-down is cleared even if the state changed in between.
            ShortcutKeyInfo.SetActive(shortcutKeys, e.Key, false);
        }
    }
}
