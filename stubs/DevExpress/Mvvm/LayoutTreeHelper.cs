// Stand-in for the DevExpress MVVM visual tree tool (DevExpress.Mvvm.UI): walks the visual tree.
// DevExpress.Xpf.Core.Native, which the tree behaviour imports, holds none of the types it takes.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Mvvm.UI
{
    public static class LayoutTreeHelper
    {
        /// <summary>
        /// The element's visual parents, nearest first, up to (not past) <paramref name="stopSearchNode"/>.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisualParents(DependencyObject child, DependencyObject stopSearchNode = null)
        {
            for (var parent = VisualTreeHelper.GetParent(child); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                yield return parent;
                if (parent == stopSearchNode)
                {
                    yield break;
                }
            }
        }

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

namespace DevExpress.Xpf.Core.Native
{
    internal static class CoreNative
    {
    }
}
