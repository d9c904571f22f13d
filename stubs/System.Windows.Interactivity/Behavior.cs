// Stand-in for System.Windows.Interactivity (Blend behaviours), which is not served: a behaviour is
// attached to one element through Interaction.Behaviors and gets an OnAttached call.

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A piece of behaviour attached to one element. It becomes attached when it is added to the
    /// element's <see cref="Interaction"/> behaviours collection.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        /// <summary>
        /// The element the behaviour is attached to.
        /// </summary>
        protected DependencyObject AssociatedObjectCore { get; private set; }

        /// <summary>
        /// Attaches the behaviour to an element.
        /// </summary>
        internal void Attach(DependencyObject dependencyObject)
        {
            AssociatedObjectCore = dependencyObject;
            OnAttached();
        }

        /// <summary>
        /// Called after the behaviour is attached; AssociatedObject is set.
        /// </summary>
        protected virtual void OnAttached()
        {
        }
    }

    /// <summary>
    /// A behaviour for elements of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// The element the behaviour is attached to.
        /// </summary>
        protected T AssociatedObject => (T)AssociatedObjectCore;
    }
}
