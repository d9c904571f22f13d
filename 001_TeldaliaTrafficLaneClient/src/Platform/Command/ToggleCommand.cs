/*
 * Command that can always be executed. Each Execute flips ToggleStatus and then raises Executed,
 * so handlers read the new state. CanExecuteChanged is never raised.
 */
using System;
using System.Windows.Input;

namespace Teldalia.TrafficLane.Client.Platform.Command
{
    public class ToggleCommand : ICommand
    {
        public bool ToggleStatus { get; set; }

        public event EventHandler CanExecuteChanged;
        public event EventHandler Executed;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            ToggleStatus = !ToggleStatus;
            Executed?.Invoke(this, new EventArgs());
        }
    }
}
