// Stand-in for DevExpress.Mvvm.UI.Interactivity.Behavior<T>: a behaviour attached to one element.
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            this.AssociatedObject = associatedObject;
            this.OnAttached();
        }

        public void Detach()
        {
            this.OnDetaching();
            this.AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}

namespace DevExpress.Mvvm.UI
{
    // The MVVM UI services; the tree behaviour takes none of its types.
    internal static class MvvmUI
    {
    }
}
