/*
 * Base for behaviors that map routed commands to actions on the element they are attached to.
 * Derived classes call AddBinding from OnAttached, once AssociatedObject exists. Each handler
 * marks the command handled, so it stops routing further.
 */
using System.Windows;
using System.Windows.Input;

namespace Teldalia.TrafficLane.Client.Platform.Behavior
{
    public abstract class UIElementBehavior : System.Windows.Interactivity.Behavior<UIElement>
    {
        protected void AddBinding(ICommand command, System.Action<UIElement> action)
        {
            AssociatedObject.CommandBindings.Add(new CommandBinding(command,
                (sender, e) =>
                {
                    action.Invoke(AssociatedObject);
                    e.Handled = true;
                }));
        }
    }
}
