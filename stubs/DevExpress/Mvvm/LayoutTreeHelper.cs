// Stand-in for the DevExpress MVVM visual tree tool (DevExpress.Mvvm.UI): walks the visual tree.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Mvvm.UI
{
    public static class LayoutTreeHelper
    {
        /// <summary>
        /// The element's visual descendants, depth first; none for an element that is not drawn.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisualChildren(DependencyObject parent)
        {
            if (!(parent is Visual))
            {
                yield break;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                yield return child;
                foreach (DependencyObject descendant in GetVisualChildren(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
