/*
 * Opens the settings dialog through the imported IDialogService, then copies the edited shared
 * settings into the client settings with SettingHelper.Update. Whether it can run depends on
 * Status, which callers push in from the current check stage. Each change raises
 * CanExecuteChanged, so bound controls query CanExecute again.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Teldalia.TrafficLane.Client.Main.Model.Enum;
using Teldalia.TrafficLane.Client.Platform.Dialog;
using Teldalia.TrafficLane.Client.Platform.Dialog.Model;
using Teldalia.TrafficLane.Client.Platform.Helper;

namespace Teldalia.TrafficLane.Client.Platform.Command
{
    public class SettingCommand : BaseComposition, ICommand
    {
        /// <summary>
        /// Only these four stages allow the settings to be opened; any other status disables the
        /// command.
        /// </summary>
        private static readonly CheckStatus[] CanExecuteStatuses =
        {
            CheckStatus.SelectingFolder,
            CheckStatus.LoadingImages,
            CheckStatus.SettingLineOption,
            CheckStatus.ReadyToRun
        };

        [Import] private IDialogService DialogService { get; set; }

        private CheckStatus status;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Status is write-only, and setting the same value again raises nothing.
        /// </summary>
        public CheckStatus Status
        {
            set
            {
                if (status == value)
                {
                    return;
                }

                status = value;
                CanExecuteChanged?.Invoke(this, new EventArgs());
            }
        }

        public bool CanExecute(object parameter)
        {
            return CanExecuteStatuses.Contains(status);
        }

        public void Execute(object parameter)
        {
            DialogService.NavigateTo<SettingDialogResponse>(new SettingDialogRequest { Title = "設定" });
            SettingHelper.Update();
        }
    }
}
