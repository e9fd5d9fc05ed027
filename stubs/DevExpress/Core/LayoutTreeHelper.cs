// Stand-in for DevExpress.Xpf.Core.Native.LayoutTreeHelper: walks an element's visual parents.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core.Native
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
    }
}
