// Stand-in for System.Windows.Interactivity (Blend behaviours), which is not served: the attached
// Interaction.Behaviors collection that XAML fills with <i:Interaction.Behaviors>.

using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Holds the attached behaviours collection of an element.
    /// </summary>
    public static class Interaction
    {
        /// <summary>
        /// Storage of each element's collection. It is registered under another name than
        /// "Behaviors" so that XAML always goes through <see cref="GetBehaviors"/>, which creates
        /// the collection on first use, and then adds the listed behaviours to it.
        /// </summary>
        private static readonly DependencyProperty BehaviorCollectionProperty =
            DependencyProperty.RegisterAttached("BehaviorCollection", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>
        /// Gets the behaviours attached to an element, creating the collection on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorCollectionProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorCollectionProperty, behaviors);
            }

            return behaviors;
        }
    }

    /// <summary>
    /// The behaviours of one element: adding one attaches it to the element.
    /// </summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(owner);
        }
    }
}
