/*
 * Implements ICommand over optional delegates: ExecuteOverride runs first, then the task from
 * ExecuteAsyncOverride is awaited, and the command counts as busy for the whole run. Busy state
 * normally lives in IsBusy, and its changes raise CanExecuteChanged. A ChangeStatusOverride takes
 * over that bookkeeping instead. Exceptions from either delegate are logged through
 * ExceptionHelper and never reach the caller of Execute.
 */
using System;
using System.Threading.Tasks;
using Teldalia.TrafficLane.Checker.Extension;
using Teldalia.TrafficLane.Client.Platform.Helper;

namespace Teldalia.TrafficLane.Client.Platform.Command
{
    public class ActionCommand : IActionCommand
    {
        public Func<object, bool> CanExecuteOverride { private get; set; }

        public Action<object> ExecuteOverride { private get; set; }

        public Func<object, Task> ExecuteAsyncOverride { private get; set; }

        public Action<bool> ChangeStatusOverride { private get; set; }

        private bool isBusy;

        public event EventHandler CanExecuteChanged;

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value)
                {
                    return;
                }

                isBusy = value;
                OnCanExecuteChanged();
            }
        }

        public bool CanExecute(object parameter)
        {
            // When CanExecuteOverride is set, it decides alone and ignores the busy flag.
            // Otherwise a busy command cannot run again until its task completes.
            return CanExecuteOverride?.Invoke(parameter) ?? !isBusy;
        }

        public void Execute(object parameter)
        {
            ExecuteAsync(parameter).Forget();
        }

        protected void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }

        private async Task ExecuteAsync(object parameter)
        {
            // Busy is set before the delegates run and cleared in finally, so it is reset even
            // when one of them throws. An exception from ExecuteOverride skips
            // ExecuteAsyncOverride.
            ChangeStatus(true);
            try
            {
                ExecuteOverride?.Invoke(parameter);

                var task = ExecuteAsyncOverride?.Invoke(parameter);
                if (task != null)
                {
                    await task;
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.WriteErrorLog(exception);
            }
            finally
            {
                ChangeStatus(false);
            }
        }

        private void ChangeStatus(bool isBusy)
        {
            if (ChangeStatusOverride != null)
            {
                ChangeStatusOverride.Invoke(isBusy);
                return;
            }

            IsBusy = isBusy;
        }
    }
}
