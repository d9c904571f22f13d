/*
 * Base view model that raises PropertyChanged through SetProperty only when a value really
 * changes, and wraps asynchronous work in a busy state that views can bind to through IsBusy and
 * BusyContent. Initialization starts from IViewModelStrategy.Initialize, which starts
 * InitializeAsync without awaiting it: OnInitializedAsync runs through Task.Run, and OnInitialized
 * follows once it completes. ServiceContext and DialogService are set by MEF import rather than by
 * this class. DispatcherObject is found lazily by reflection over the public properties of the
 * runtime type and cached in a field.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Teldalia.TrafficLane.Checker.Context;
using Teldalia.TrafficLane.Checker.Extension;
using Teldalia.TrafficLane.Client.Platform.Dialog;
using Teldalia.TrafficLane.Client.Platform.Helper;
using Attribute = Teldalia.TrafficLane.Client.Platform.Attribute;

namespace Teldalia.TrafficLane.Client.Platform.ViewModel
{
    /// <summary>
    /// ModelViewのベースクラス
    /// </summary>
    public class ViewModel : BaseComposition, INotifyPropertyChanged, IViewModelStrategy
    {
        /// <summary>
        /// ビジー状態かどうかのフラグ
        /// </summary>
        private bool isBusy;

        /// <summary>
        /// ビジー時に表示する文言
        /// </summary>
        private string busyContent;

        /// <summary>
        /// 汎用データ
        /// </summary>
        private object data;

        /// <summary>
        /// Dispatcherオブジェクト
        /// </summary>
        private DispatcherObject dispatcherObject;

        #region Propertys

        /// <summary>
        /// ビジー状態かどうかのフラグ
        /// </summary>
        public virtual bool IsBusy
        {
            get => isBusy;

            // Raises PropertyChanged only when the flag changes; RunBusyActionAsync sets it to
            // true before its work and to false after it.
            set => SetProperty(ref isBusy, value);
        }

        /// <summary>
        /// 設定の表示状態
        /// </summary>
        public virtual Visibility SettingVisibility => Visibility.Collapsed;

        /// <summary>
        /// ビジー状態の時に表示する文言
        /// </summary>
        public string BusyContent
        {
            get => busyContent;

            // Nothing here or in RunBusyActionAsync clears this text, so the last one set stays in
            // place for a later run that passes none.
            set => SetProperty(ref busyContent, value);
        }

        /// <summary>
        /// 汎用データ
        /// </summary>
        public object Data
        {
            get => data;

            set => SetProperty(ref data, value);
        }

        /// <summary>
        /// Gets the dispatcher object.
        /// </summary>
        protected DispatcherObject DispatcherObject
        {
            get
            {
                // The scan runs only while the cached field is null; if no property yields a
                // DispatcherObject, the field stays null and the reflection scan repeats on every
                // access.
                if (dispatcherObject == null)
                    foreach (PropertyInfo propertyInfo in GetType().GetProperties())
                        try
                        {
                            // 除外指定されている場合はスキップ
                            if (propertyInfo.GetCustomAttributes(typeof(Attribute.IgnoredDispatcherObjectAttribute), false).SingleOrDefault() != null)
                            {
                                // Properties marked with IgnoredDispatcherObjectAttribute are
                                // never considered, even if they hold a DispatcherObject.
                                continue;
                            }
                            // Each public property getter is invoked in reflection order, which
                            // .NET does not guarantee, so with two candidates the chosen one is
                            // not fixed; the first non-null DispatcherObject wins.
                            dispatcherObject = propertyInfo.GetValue(this) as DispatcherObject;
                            if (dispatcherObject != null)
                            {
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A getter that throws is logged and the scan moves on to the next
                            // property.
                            ExceptionHelper.WriteErrorLog(ex);
                        }

                return dispatcherObject;
            }
        }
        #endregion

        #region MEFプロパティ
        /// <summary>
        /// Gets the service context.
        /// </summary>
        [Import]
        protected Checker.Context.IServiceContext ServiceContext { get; private set; }

        /// <summary>
        /// Gets the dialog service.
        /// </summary>
        [Import]
        protected IDialogService DialogService { get; private set; }
        #endregion

        #region Event

        /// <summary>
        /// The property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        void IViewModelStrategy.Initialize()
        {
            // Initialize returns before initialization finishes, and exceptions from
            // InitializeAsync are not seen by its caller here.
            InitializeAsync().Forget();
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // Subscribers run on the calling thread, which can be a worker thread when a property
            // is set from OnInitializedAsync.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Propertyの値変更
        /// </summary>
        /// <typeparam name="T">型</typeparam>
        /// <param name="storage">変更前の値</param>
        /// <param name="value">変更後の値</param>
        /// <param name="propertyName">Property名</param>
        /// <returns>成否</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Static Equals handles null on either side; setting IsBusy to true twice raises
            // PropertyChanged once, and the second call returns false.
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// ビジー状態で非同期処理をおこないます
        /// </summary>
        /// <param name="busyAction">ビジー状態の間おこなう非同期処理</param>
        /// <returns>非同期処理を戻り値とした非同期処理</returns>
        protected async Task RunBusyActionAsync(Task busyAction, string busyContent = null)
        {
            // The task may already be running before IsBusy is set; it is wrapped in a lambda so
            // the overload below handles the busy state.
            await RunBusyActionAsync(() => busyAction, busyContent);
        }

        /// <summary>
        /// ビジー状態で非同期処理をおこないます
        /// </summary>
        /// <param name="busyFunc">ビジー状態の間おこなう非同期処理</param>
        /// <returns>非同期処理を戻り値とした非同期処理</returns>
        protected async Task RunBusyActionAsync(Func<Task> busyFunc, string busyContent = null)
        {
            // ビジーコンテントが指定されていなければ、そのまま、指定されていれば差し替え
            if (!string.IsNullOrEmpty(busyContent))
            {
                // A null or empty text leaves the previous BusyContent in place rather than
                // clearing it.
                BusyContent = busyContent;
            }

            IsBusy = true;

            // エラー発生を考慮して、 try-catch で囲む。
            try
            {
                await busyFunc();
            }
            catch (Exception ex)
            {
                // The exception is logged, then rethrown with its original stack trace, so callers
                // still see the failure.
                ExceptionHelper.WriteErrorLog(ex);
                throw;
            }
            finally
            {
                // Runs on success and failure alike; overlapping calls share the one flag, so the
                // first to finish sets it to false while the others still run.
                IsBusy = false;
            }
        }


        /// <summary>
        /// 非同期初期化を行います。
        /// </summary>
        protected virtual async Task OnInitializedAsync()
        {
            // Task.WhenAll with no tasks returns an already completed task, so the default does
            // nothing; derived classes override it for their asynchronous setup.
            await Task.WhenAll();
        }

        /// <summary>
        /// 初期化後を行います。
        /// </summary>
        protected virtual void OnInitialized()
        {

        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <returns>非同期の初期化</returns>
        private async Task InitializeAsync()
        {
            // Task.Run starts OnInitializedAsync on a thread-pool thread, so even its synchronous
            // part runs off the UI thread.
            await Task.Run(() => OnInitializedAsync());
            // Runs on the captured context after the await, which is the UI thread when Initialize
            // was called from it, and only if OnInitializedAsync did not throw.
            OnInitialized();
        }

    }
}
