using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using DevExpress.Data.TreeList;
using DevExpress.Xpf.Grid;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    public static class ExpandConditionActions
    {
        /// <summary>
        /// Does not open TreeListNodes with level equal or higher than specified level
        /// </summary>
        public static ExpandConditionAction ExpandToLevel(int level)
        {
            // Root nodes have Level 0, so ExpandToLevel(2) expands levels 0 and 1 and leaves
            // level-2 nodes collapsed.
            return new ExpandConditionAction((AccountingTurnoversTreeRow dto, TreeListNode node) => node.Level < level);
        }

        /// <summary>
        /// Will not open dictionary nodes
        /// </summary>
        public static ExpandConditionAction ExpandToDictionary()
        {
            return new ExpandConditionAction(LocalExpandToDictionary);
        }

        /// <summary>
        /// Will not open contractor nodes
        /// </summary>
        public static ExpandConditionAction ExpandWithoutContractors()
        {
            return new ExpandConditionAction(LocalExpandWithoutContractors);
        }

        private static bool LocalExpandToDictionary(AccountingTurnoversTreeRow treeRow, TreeListNode node)
        {
            // Any non-zero IsDictionary value keeps the row closed.
            return treeRow.IsDictionary == 0;
        }

        private static bool LocalExpandWithoutContractors(AccountingTurnoversTreeRow treeRow, TreeListNode node)
        {
            // Only the value 2 is kept closed, so rows with 1 still expand here but not under
            // ExpandToDictionary.
            return treeRow.IsDictionary != 2;
        }
    }
}
