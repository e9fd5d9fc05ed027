// Plain stand-in for the host's grid layout behavior (Sage.PL.Common.Wpf.Helpers): it tells when the
// columns of the grid it is attached to change.
using System;
using System.Collections.Specialized;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;

namespace Sage.PL.Common.Wpf.Helpers
{
    public class LayoutChangedEventArgs : EventArgs
    {
    }

    public class GridLayoutHelper : Behavior<GridControl>
    {
        public event EventHandler<LayoutChangedEventArgs> LayoutChanged;

        protected override void OnAttached()
        {
            this.AssociatedObject.Columns.CollectionChanged += (sender, e) => this.LayoutChanged?.Invoke(this, new LayoutChangedEventArgs());
        }
    }
}
