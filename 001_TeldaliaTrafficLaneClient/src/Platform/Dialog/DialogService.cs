/*
 * Turns typed requests into dialogs and windows: message boxes, a folder picker, OpenCV image
 * windows, view-model-driven WPF windows and the settings window. Callers use only the three
 * public generic entry points, which pass the request and a non-public instance binding filter on
 * to the inherited HandleRequest. The private overloads below share those three names and each
 * takes one concrete request type. Requests for OpenCV windows are tied together only by their
 * Title, which the create, property and dispose handlers all use as the window name.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Microsoft.WindowsAPICodePack.Dialogs;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using Teldalia.TrafficLane.Client.Platform.Dialog.Model;
using Teldalia.TrafficLane.Client.Platform.ViewModel;
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Settings.Views;

namespace Teldalia.TrafficLane.Client.Platform.Dialog
{
    /// <summary>
    /// 画面遷移を行うサービスです。
    /// </summary>
    [Export(typeof(IDialogService))]
    public class DialogService : ServiceInvoker, IDialogService
    {
        /// <summary>
        /// ViewModelに定義された<see cref="Action{T}"/>のdelegateメソッドを特定するためのbindingオプションです。
        /// </summary>
        private const System.Reflection.BindingFlags BindingOption = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod;

        #region Public Method

        /// <summary>
        /// 任意のダイアログを呼び出します。
        /// <para>ダイアログの処理は<see cref="Action{T}"/>型のDelegateとして、
        /// それぞれの<see cref="ServiceInvoker"/>インタフェースの実装クラスに定義しなければなりません。</para>
        /// </summary>
        /// <typeparam name="TResponse">画面遷移先のViewModelが返す、画面遷移先で発生した結果値の型名です。</typeparam>
        /// <param name="request">画面遷移時に必要な情報を保持したリクエスト或いは
        /// 遷移先で発生した結果値を取得するためのリクエストです。</param>
        /// <returns>リクエストに対する応答結果です。</returns>
        public TResponse NavigateTo<TResponse>(IReturn<TResponse> request)
        {
            // The compiler fills the caller-name parameter with "NavigateTo" here, and with "Get"
            // and "Dispose" in the two methods below, so each entry point forwards its own name
            // along with the request.
            return this.HandleRequest(request, BindingOption);
        }

        /// <summary>
        /// 任意のモデルを検索します。
        /// </summary>
        /// <typeparam name="TResponse">画面遷移先のViewModelが返す、画面遷移先で発生した結果値の型名です。</typeparam>
        /// <param name="request">検索条件やIDなどの必要なデータを保持したリクエストです。</param>
        /// <returns>リクエストに対する応答結果です。</returns>
        public TResponse Get<TResponse>(IReturn<TResponse> request)
        {
            return this.HandleRequest(request, BindingOption);
        }

        /// <summary>
        /// 任意のドキュメントを閉じます。
        /// </summary>
        /// <typeparam name="TResponse">画面遷移先のViewModelが返す、画面遷移先で発生した結果値の型名です。</typeparam>
        /// <param name="request">容器やドキュメントの名称などの必要なデータを保持したリクエストです。</param>
        /// <returns>リクエストに対する応答結果です。</returns>
        public TResponse Dispose<TResponse>(IReturn<TResponse> request)
        {
            return this.HandleRequest(request, BindingOption);
        }

        #endregion

        #region Override Method

        /// <inheritdoc />
        protected override TResponse HandleRequest<TResponse>(IReturn<TResponse> request, System.Reflection.BindingFlags invokeAttribute = BindingOption, object service = null, [System.Runtime.CompilerServices.CallerMemberName] string methodName = null)
        {
            // The override only forwards its arguments, so the member name supplied at the call
            // site reaches the base handler unchanged.
            return base.HandleRequest(request, invokeAttribute, service, methodName);
        }

        #endregion

        #region Operation Method

        /// <summary>
        /// 指定した<see cref="FolderPickerDialogRequest"/>に関連する処理を呼び出します。
        /// </summary>
        /// <param name="request">フォルダ選択ダイアログを描画するためのデータを保持したリクエストです。</param>
        /// <returns>リクエストに対する応答結果を保持した<see cref="FolderPickerDialogResponse"/>です。</returns>
        private FolderPickerDialogResponse NavigateTo(FolderPickerDialogRequest request)
        {
            // The dialog is disposed when the using block ends, so its FileName has to be copied
            // into the response before that.
            using (var dialog = new CommonOpenFileDialog(request.Title))
            {
                // Setting IsFolderPicker makes the picker choose directories, so FileName holds a
                // folder path rather than a file.
                dialog.IsFolderPicker = true;

                if (!string.IsNullOrEmpty(request.InitialFolder))
                {
                    // The initial folder is split into parent and leaf; for example
                    // "C:\Photos\Lane1" opens in "C:\Photos" with "Lane1" pre-filled as the name.
                    dialog.InitialDirectory = Path.GetDirectoryName(request.InitialFolder);
                    dialog.DefaultFileName = Path.GetFileName(request.InitialFolder);
                }

                var result = dialog.ShowDialog();
                // FileName is empty unless the user confirmed with Ok, so callers must check
                // Result before using the path.
                return new FolderPickerDialogResponse { Result = result, FileName = result == CommonFileDialogResult.Ok ? dialog.FileName : string.Empty };
            }
        }

        /// <summary>
        /// 指定した<see cref="MessageBoxRequest"/>に関連する処理を呼び出します。
        /// </summary>
        /// <param name="request">メッセージボックスを描画するためのデータを保持したリクエストです。</param>
        /// <returns>リクエストに対する応答結果を保持した<see cref="MessageBoxResponse"/>です。</returns>
        private MessageBoxResponse NavigateTo(MessageBoxRequest request)
        {
            // For an error request, the caption "エラー" replaces the request's Title and the error
            // icon is shown. When Button is null, default(MessageBoxButton) applies, which is OK.
            // Non-error boxes get default(MessageBoxImage), which is None.
            return new MessageBoxResponse
            {
                Result = System.Windows.MessageBox.Show(
                    request.Message,
                    request.IsError ? "エラー" : request.Title,
                    request.Button ?? default(System.Windows.MessageBoxButton),
                    request.IsError ? System.Windows.MessageBoxImage.Error : default(System.Windows.MessageBoxImage))
            };
        }

        /// <summary>
        /// 指定した<see cref="CvNamedWindowRequest"/>に関連する処理を呼び出します。
        /// </summary>
        /// <param name="request">OpenCvの名前付きウィンドウを描画するためのデータを保持したリクエストです。</param>
        /// <returns>リクエストに対する応答結果を保持した<see cref="CvNamedWindowResponse"/>です。</returns>
        private CvNamedWindowResponse NavigateTo(CvNamedWindowRequest request)
        {
            // The Title is both the window name and the key that later property and dispose
            // requests use, so it must match exactly across them.
            Cv2.NamedWindow(request.Title, request.WindowMode);
            Cv2.ImShow(request.Title, request.Image);

            return new CvNamedWindowResponse();
        }

        /// <summary>
        /// 指定した<see cref="CvNamedWindowPropertyRequest"/>に関連する処理を呼び出します。
        /// </summary>
        /// <param name="request">OpenCvの名前付きウィンドウのプロパティを取得するためのデータを保持したリクエストです。</param>
        /// <returns>リクエストに対する応答結果を保持した<see cref="CvNamedWindowPropertyResponse"/>です。</returns>
        private CvNamedWindowPropertyResponse Get(CvNamedWindowPropertyRequest request)
        {
            // The property value comes back as a raw double and is left for the caller to
            // interpret.
            var property = Cv2.GetWindowProperty(request.Title, request.PropertyId);

            return new CvNamedWindowPropertyResponse { Property = property };
        }

        /// <summary>
        /// 指定した<see cref="CvNamedWindowDisposeRequest"/>に関連する処理を呼び出します。
        /// </summary>
        /// <param name="request">OpenCvの名前付きウィンドウを破棄するためのデータを保持したリクエストです。</param>
        /// <returns>リクエストに対する応答結果を保持した<see cref="CvNamedWindowDisposeResponse"/>です。</returns>
        private CvNamedWindowDisposeResponse Dispose(CvNamedWindowDisposeRequest request)
        {
            // The window is destroyed and then the request's Mat is disposed, so Image must be
            // set. The caller must not use that image again afterwards.
            Cv2.DestroyWindow(request.Title);
            request.Image.Dispose();

            return new CvNamedWindowDisposeResponse();
        }

        /// <summary>
        /// 指定した<see cref="ViewModelDialogRequest"/>に関連する処理を呼び出します。
        /// </summary>
        /// <param name="request">指定したViewModelからView等を描画するためのデータを保持したリクエストです。</param>
        /// <returns>リクエストに対する応答結果を保持した<see cref="ViewModelDialogResponse"/>です。</returns>
        private ViewModelDialogResponse NavigateTo(ViewModelDialogRequest request)
        {
            // The view type is found by replacing every "ViewModel" in the full name. For example,
            // "A.Dialog.ViewModel.FooViewModel" becomes "A.Dialog.View.FooView". Because
            // Type.GetType is given no assembly name, it searches only the calling assembly and
            // mscorlib.
            var viewType = Type.GetType(request.ViewModelType.FullName.Replace("ViewModel", "View"));
            // When no matching type is found, or the type is not a Window, a MainWindow is created
            // instead.
            var window = (System.Windows.Window)Activator.CreateInstance(viewType != null && viewType.IsSubclassOf(typeof(System.Windows.Window)) ? viewType : typeof(MainWindow));
            if (request.Width.HasValue) window.Width = request.Width.Value;
            if (request.Height.HasValue) window.Height = request.Height.Value;

            // Data is assigned before Initialize so that the view model's initialization can read
            // the data the caller passed in.
            var viewModel = (IViewModelStrategy)Activator.CreateInstance(request.ViewModelType);
            viewModel.Data = request.Data;
            viewModel.Initialize();

            window.DataContext = viewModel;
            if (!string.IsNullOrWhiteSpace(request.Title)) window.Title = request.Title;

            var responseObj = new ViewModelDialogResponse();
            // IsAccepted stays null for non-modal windows, because Show returns at once without a
            // result.
            if (request.IsModal) responseObj.IsAccepted = window.ShowDialog();
            else window.Show();

            // Result is read as soon as ShowDialog or Show returns. For modal windows it is the
            // value left after closing; for non-modal windows it is whatever is set at that
            // moment. It is null for view models that do not implement IHasResultViewModel.
            responseObj.Result = (viewModel as IHasResultViewModel)?.Result;
            return responseObj;
        }

        /// <summary>
        /// The settings window is always shown modally, and its ShowDialog value is passed back
        /// unchanged as IsAccepted.
        /// </summary>
        private SettingDialogResponse NavigateTo(SettingDialogRequest request)
        {
            var window = new ClientSettingView();
            window.Title = request.Title;

            var accepted = window.ShowDialog();

            return new SettingDialogResponse { IsAccepted = accepted };
        }

        #endregion
    }
}
