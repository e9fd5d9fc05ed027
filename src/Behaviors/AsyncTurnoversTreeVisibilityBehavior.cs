/*
 * When attached to a tree row's async indicator, binds the row's attached visibility property to
 * the indicator's own Visibility, two-way, so the two stay in step.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Grid;
using Sage.PL.FK.Api.ViewLayer.Helpers;

namespace Sage.PL.FK.Api.ViewLayer.Behaviors
{
    public class AsyncTurnoversTreeVisibilityBehavior : Behavior<AsyncButtonContentControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Any other element named differently gets the behavior with no effect.
            if (AssociatedObject.Name != "PART_AsyncIndicator")
            {
                return;
            }

            AsyncButtonContentControl control = AssociatedObject;

            Binding b = new Binding()
            {
                Source = control,
                Path = new PropertyPath(UIElement.VisibilityProperty),
                Mode = BindingMode.TwoWay,
            };

            // First throws if there is no RowControl ancestor, so the indicator must sit inside a
            // grid row.
            RowControl rowControl = LayoutTreeHelper
                .GetVisualParents(AssociatedObject, null)
                .First(obj => obj is RowControl) as RowControl;

            BindingOperations.SetBinding(rowControl, AsyncTurnoversTreeVisibilityHelper.VisibilityProperty, b);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
