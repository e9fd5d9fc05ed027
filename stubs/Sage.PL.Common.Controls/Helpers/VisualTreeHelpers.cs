// Stand-in for the host's visual tree tools (Sage.PL.Common.Controls.Helpers): ancestors of an
// element, closing its child frames and setting a property by name.
using System.Windows;
using System.Windows.Media;
using Sage.PL.App.Interfaces;

namespace Sage.PL.Common.Controls.Helpers
{
    public static class VisualTreeHelpers
    {
        /// <summary>
        /// The nearest visual (or logical) parent of type <typeparamref name="T"/>; <c>null</c> when none.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var parent = Parent(element); parent != null; parent = Parent(parent))
            {
                if (parent is T found)
                {
                    return found;
                }
            }

            return null;
        }

        internal static DependencyObject Parent(DependencyObject element)
            => (element is Visual ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
    }

    public static class CleanupHelper
    {
        /// <summary>
        /// Tells every closing frame among the element's descendants that its window closes.
        /// </summary>
        public static void InvokeClosingFrameForChildren(DependencyObject element)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is DependencyObject dependencyObject)
                {
                    (child as IClosingFrame)?.ClosingFrame();
                    InvokeClosingFrameForChildren(dependencyObject);
                }
            }
        }
    }

    public static class ReflectionHelper
    {
        public static void SetPropertyValue(object target, string propertyName, object value)
            => target.GetType().GetProperty(propertyName)?.SetValue(target, value);
    }
}
