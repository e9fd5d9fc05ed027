// Stand-in for the host's visual tree helpers (Sage.PL.Common.Styles.Generic.Commons).
using System;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm.UI;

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

            return LayoutTreeHelper.GetVisualChildren(element).FirstOrDefault(condition);
        }
    }
}
