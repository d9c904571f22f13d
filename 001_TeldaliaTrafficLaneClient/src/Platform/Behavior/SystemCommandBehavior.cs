/*
 * Attached to a UI element, this handles the four standard WPF window commands (minimize,
 * maximize, restore and close). Each one acts on the window that contains the element, which
 * Window.GetWindow finds. Every binding is added after base.OnAttached, so AssociatedObject is
 * already set.
 */
using System.Windows;

namespace Teldalia.TrafficLane.Client.Platform.Behavior
{
    public class SystemCommandBehavior : UIElementBehavior
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AddBinding(SystemCommands.MinimizeWindowCommand,
                x => { SystemCommands.MinimizeWindow(Window.GetWindow(x)); });
            AddBinding(SystemCommands.MaximizeWindowCommand,
                x => { SystemCommands.MaximizeWindow(Window.GetWindow(x)); });
            AddBinding(SystemCommands.RestoreWindowCommand,
                x => { SystemCommands.RestoreWindow(Window.GetWindow(x)); });
            AddBinding(SystemCommands.CloseWindowCommand,
                x => { SystemCommands.CloseWindow(Window.GetWindow(x)); });
        }
    }
}
