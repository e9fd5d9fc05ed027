// Stand-in for the DevExpress MVVM behaviors (DevExpress.Mvvm.UI.Interactivity): a behavior is
// attached to the element whose behaviors it is added to.
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject associatedObject)
        {
            this.AssociatedObject = associatedObject;
            this.OnAttached();
        }

        protected virtual void OnAttached()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public new T AssociatedObject => (T)base.AssociatedObject;
    }

    public class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        public BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(this.owner);
        }
    }

    public static class Interaction
    {
        private static readonly ConditionalWeakTable<DependencyObject, BehaviorCollection> Behaviors = new ConditionalWeakTable<DependencyObject, BehaviorCollection>();

        public static BehaviorCollection GetBehaviors(DependencyObject element) => Behaviors.GetValue(element, owner => new BehaviorCollection(owner));
    }
}
