// Stand-in for System.Windows.Interactivity (Blend behaviours), which is not served: a behaviour is
// attached to one element through Interaction.Behaviors and gets OnAttached / OnDetaching calls.

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A piece of behaviour attached to one element. It becomes attached when it is added to the
    /// element's <see cref="Interaction"/> behaviours collection, and detached when removed.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;

        protected Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        /// <summary>
        /// The element the behaviour is attached to, or null while detached.
        /// </summary>
        protected DependencyObject AssociatedObjectCore { get; private set; }

        /// <summary>
        /// Attaches the behaviour to an element of the type it was written for.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObjectCore))
            {
                return;
            }

            if (AssociatedObjectCore != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }

            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"{GetType().Name} can only be attached to {associatedType.Name}.");
            }

            AssociatedObjectCore = dependencyObject;
            OnAttached();
        }

        /// <summary>
        /// Detaches the behaviour from its element.
        /// </summary>
        public void Detach()
        {
            if (AssociatedObjectCore == null)
            {
                return;
            }

            OnDetaching();
            AssociatedObjectCore = null;
        }

        /// <summary>
        /// Called after the behaviour is attached; AssociatedObject is set.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called before the behaviour is detached; AssociatedObject is still set.
        /// </summary>
        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// A behaviour for elements of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        /// <summary>
        /// The element the behaviour is attached to, or null while detached.
        /// </summary>
        protected T AssociatedObject => (T)AssociatedObjectCore;
    }
}
