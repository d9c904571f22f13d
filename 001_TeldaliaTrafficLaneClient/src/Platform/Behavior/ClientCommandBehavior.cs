/*
 * Attached to a UI element, this hides the element when ClientCommands.HideCommand is executed on
 * it or routed to it. Hidden keeps the element's layout space.
 */
using System.Windows;
using Teldalia.TrafficLane.Client.Platform.Command;

namespace Teldalia.TrafficLane.Client.Platform.Behavior
{
    public class ClientCommandBehavior : UIElementBehavior
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AddBinding(ClientCommands.HideCommand,
                x => { x.Visibility = Visibility.Hidden; });
        }
    }
}
