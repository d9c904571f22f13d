/*
 * Code-behind for a folder picker window. It passes button, double-click and Enter-key input to
 * its view model and closes itself when the view model reports a valid folder. Whenever
 * DataContext changes, it unsubscribes from the old view model's change notifications and
 * subscribes to the new one's. IsValidFolderSelected turning true is the signal to set
 * DialogResult.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Teldalia.TrafficLane.Client.Platform.Dialog.ViewModel;

namespace Teldalia.TrafficLane.Client.Platform.Dialog.View
{
    /// <summary>
    /// 診断する画像のフォルダを選択する画面です（<see cref="PictureFoldersViewModel"/> の View）。
    /// フォルダが選択されると閉じ、選択したパスは ViewModel の Result に残ります。
    /// </summary>
    public partial class PictureFoldersView : Window
    {
        public PictureFoldersView()
        {
            InitializeComponent();
        }

        private PictureFoldersViewModel ViewModel => DataContext as PictureFoldersViewModel;

        /// <summary>
        /// ViewModel が変わったら、フォルダ選択の成否を監視し直します。
        /// </summary>
        private void WindowDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the previous view model stops a replaced view model from closing this
            // window later.
            if (e.OldValue is INotifyPropertyChanged oldViewModel)
            {
                oldViewModel.PropertyChanged -= ViewModelPropertyChanged;
            }

            if (e.NewValue is INotifyPropertyChanged newViewModel)
            {
                newViewModel.PropertyChanged += ViewModelPropertyChanged;
            }
        }

        /// <summary>
        /// 有効なフォルダが選択されたら、OK として閉じます。
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PictureFoldersViewModel.IsValidFolderSelected) && ViewModel?.IsValidFolderSelected == true)
            {
                // Setting DialogResult closes a window shown with ShowDialog and makes that call
                // return true.
                DialogResult = true;
            }
        }

        /// <summary>
        /// フォルダのパスを入力して Enter を押したら、そのフォルダへ移動します。
        /// </summary>
        private void TextBoxParentFolderKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            // Pushes the typed path into the bound source now instead of waiting for the binding's
            // own update trigger. It does nothing if the text box has no binding.
            textBoxParentFolder.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty)?.UpdateSource();
            // Marks the key as handled so Enter does not route further up the element tree.
            e.Handled = true;
        }

        /// <summary>
        /// ダブルクリックした項目のフォルダへ移動します（「上のフォルダ」は上へ）。
        /// </summary>
        private void ListBoxFoldersMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel?.UpdateParentFolder();
        }

        /// <summary>
        /// 選択したフォルダを診断するフォルダとします。
        /// </summary>
        private void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.SelectPictureFolder();
        }

        /// <summary>
        /// フォルダ選択ダイアログでフォルダを選びます。
        /// </summary>
        private void ButtonSelectWithDialogClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.SelectPictureFolderWithDialog();
        }
    }
}
