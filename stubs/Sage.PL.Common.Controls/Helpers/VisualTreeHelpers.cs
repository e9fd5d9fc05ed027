// Stand-in for the host's visual tree helpers (Sage.PL.Common.Controls.Helpers).
using System.Windows;
using System.Windows.Media;

namespace Sage.PL.Common.Controls.Helpers
{
    public static class VisualTreeHelpers
    {
        /// <summary>
        /// The nearest element of the type above the element in the visual tree; null when there is none.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is T found)
                    return found;
            }

            return null;
        }
    }
}
