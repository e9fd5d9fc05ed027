// Stand-in for the host's visual tree helpers (Sage.PL.Common.Styles.Generic.Commons).
using System;
using System.Windows;
using System.Windows.Media;

namespace Sage.PL.Common.Styles.Generic.Commons
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The first element below the element (or the element itself when <paramref name="includeSelf"/>) that
        /// meets the condition, depth first; null when there is none.
        /// </summary>
        public static DependencyObject WalkDown(DependencyObject element, bool includeSelf, Func<DependencyObject, bool> condition)
        {
            if (includeSelf && condition(element))
            {
                return element;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject found = WalkDown(VisualTreeHelper.GetChild(element, i), true, condition);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
