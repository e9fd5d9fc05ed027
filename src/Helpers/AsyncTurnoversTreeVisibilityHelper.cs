/*
 * Declares an attached Visibility property that defaults to Visible and can be set on any
 * DependencyObject. This class only stores the value.
 */
using System.Windows;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    public static class AsyncTurnoversTreeVisibilityHelper
    {

        public static readonly DependencyProperty VisibilityProperty =
           DependencyProperty.RegisterAttached("Visibility", typeof(Visibility),
               typeof(AsyncTurnoversTreeVisibilityHelper), new PropertyMetadata(Visibility.Visible));

        public static void SetVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(VisibilityProperty, value);
        }

        public static Visibility GetVisibility(DependencyObject element)
        {
            return (Visibility)element.GetValue(VisibilityProperty);
        }
    }
}
