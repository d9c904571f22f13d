/*
 * Tracks the progress of a batch as a count against a maximum, raising change events for Maximum,
 * Value and Visibility so a bound progress bar follows it. Callers call Set with the item count,
 * update Value as items finish, then call Reset. Visibility comes from the idle-hiding flag and
 * the private running state, and is notified whenever that state flips. Assigning an unchanged
 * value raises no event.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Teldalia.TrafficLane.Client.Platform.Control.ProgressBar
{
    /// <summary>
    /// プログレスバーに表示する進捗です。View の ProgressBar は Maximum、Value、Visibility にバインドします。
    /// </summary>
    /// <remarks>
    /// DispatcherObject ではないので、どのスレッドからでも値を設定できます（通知はバインディングが UI スレッドへ渡します）。
    /// </remarks>
    public class ProgressHandler : INotifyPropertyChanged
    {
        /// <summary>
        /// 処理していない間はプログレスバーを隠すか
        /// </summary>
        private readonly bool hidesWhenIdle;

        private int maximum;

        private int currentValue;

        private bool isRunning;

        /// <param name="hidesWhenIdle">True の場合、Set から Reset までの間だけ表示します。</param>
        public ProgressHandler(bool hidesWhenIdle)
        {
            this.hidesWhenIdle = hidesWhenIdle;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 最大値（処理する件数）
        /// </summary>
        public int Maximum
        {
            get => maximum;
            private set => SetProperty(ref maximum, value);
        }

        /// <summary>
        /// 現在値（処理済みの件数）
        /// </summary>
        public int Value
        {
            get => currentValue;
            set => SetProperty(ref currentValue, value);
        }

        /// <summary>
        /// 処理中か
        /// </summary>
        private bool IsRunning
        {
            get => isRunning;
            set
            {
                // Visibility is computed, so it needs its own notification. It is raised only when
                // the running state really changes: a second Set while already running raises
                // nothing for Visibility.
                if (SetProperty(ref isRunning, value))
                {
                    OnPropertyChanged(nameof(Visibility));
                }
            }
        }

        /// <summary>
        /// プログレスバーの表示状態
        /// </summary>
        public Visibility Visibility => !hidesWhenIdle || IsRunning ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// 件数を指定して進捗を始めます。
        /// </summary>
        /// <param name="maximum">処理する件数</param>
        public void Set(int maximum)
        {
            // Value is cleared first so a new run starts at 0 even if the previous run was never
            // Reset.
            Value = 0;
            Maximum = maximum;
            IsRunning = true;
        }

        /// <summary>
        /// 進捗を終えて、初期状態に戻します。
        /// </summary>
        public void Reset()
        {
            // With hidesWhenIdle false the bar stays visible after Reset and shows 0 of 0.
            IsRunning = false;
            Value = 0;
            Maximum = 0;
        }

        private bool SetProperty<T>(ref T storage, T newValue, [CallerMemberName] string propertyName = null)
        {
            // Returning false lets callers such as IsRunning skip dependent notifications when
            // nothing changed.
            if (Equals(storage, newValue))
            {
                return false;
            }

            storage = newValue;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
