// Stand-in for the Blend interactivity library (System.Windows.Interactivity), which NuGet does not
// serve here: only the members that ActivatorViewer and its XAML use.
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A piece of behaviour attached to one element through Interaction.Behaviors.
    /// </summary>
    public abstract class Behavior
    {
        internal abstract void Attach(DependencyObject dependencyObject);
    }

    /// <summary>
    /// Behaviour for an element of type T; OnAttached runs once AssociatedObject is set.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        internal override void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }
    }

    /// <summary>
    /// The behaviours of one element; each one added is attached to that element.
    /// </summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner) => this.owner = owner;

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(owner);
        }
    }

    /// <summary>
    /// Holds the attached Behaviors collection. It has only a getter, so XAML adds the listed
    /// behaviours to the collection that GetBehaviors creates for the element.
    /// </summary>
    public static class Interaction
    {
        private static readonly ConditionalWeakTable<DependencyObject, BehaviorCollection> behaviors = new ConditionalWeakTable<DependencyObject, BehaviorCollection>();

        public static BehaviorCollection GetBehaviors(DependencyObject obj) => behaviors.GetValue(obj, owner => new BehaviorCollection(owner));
    }
}
