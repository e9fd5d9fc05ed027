/*
 * Builds predicates that decide which nodes of the accounts-and-markers tree list are expanded;
 * each predicate receives the row's data object and its tree node. One predicate compares the
 * node's depth with a limit, and the others check the row's IsDictionary value. ExpansionData
 * pairs a node with such a predicate and two identifiers, and sorts by OrderIdentifier and then by
 * node Id.
 */
using System;
using DevExpress.Data.TreeList;
using DevExpress.Xpf.Grid;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    public static class AccountsMarkersExpandNodesCondition
    {
        /// <summary>
        /// Rozwiń do określonego poziomu (0 = tylko korzeń, 1 = grupy itd.)
        /// Possible usage:
        /// view.TreeList.ExpandNode(rootNode,AccountsMarkersExpandNodesCondition.ExpandToLevel(2));
        /// </summary>
        public static AccountsMarkersExpandNodesConditionDelegate ExpandToLevel(int level)
        {
            // The lambda captures level; with level 2, nodes at depths 0 and 1 return true and a
            // node at depth 2 returns false.
            return (dto, node) => node.Level < level;
        }

        /// <summary>
        /// Rozwiń węzły, dla których dictionary == 0
        /// Possible usage:
        /// view.TreeList.ExpandNode(rootNode,AccountsMarkersExpandNodesCondition.ExpandToDictionary());
        /// </summary>
        public static AccountsMarkersExpandNodesConditionDelegate ExpandToDictionary()
        {
            return LocalExpandToDictionary;
        }

        /// <summary>
        /// Rozwiń wszystkie węzły poza kontrahentami (dictionary == 2)
        /// </summary>
        public static AccountsMarkersExpandNodesConditionDelegate ExpandWithoutContractors()
        {
            return LocalExpandWithoutContractors;
        }

        private static bool LocalExpandToDictionary(AccountsMarkersTreeRow dto, TreeListNode node)
        {
            return dto.IsDictionary == 0;
        }
        private static bool LocalExpandWithoutContractors(AccountsMarkersTreeRow dto, TreeListNode node)
        {
            // True for every IsDictionary value except 2, including 0 and 1.
            return !(dto.IsDictionary ==2);
        }
    }

    /// <summary>
    /// Internal class only 
    /// </summary>
    class ExpansionData : IComparable
    {
        public TreeListNode Node;
        public AccountsMarkersExpandNodesConditionDelegate Condition;
        public int OperationId;
        public int OrderIdentifier;

        /// <summary>
        /// Internal class only 
        /// </summary>
        public ExpansionData(TreeListNode node, AccountsMarkersExpandNodesConditionDelegate condition, int operationId, int orderIdentifier)
        {
            this.Node = node;
            this.Condition = condition;
            this.OperationId = operationId;
            this.OrderIdentifier = orderIdentifier;
        }

        /// <summary>
        /// Sorts first by OrderIdentifier, then by Node.Id within equal orders; for orders 1 and 3
        /// the result is -2, so the first item sorts earlier.
        /// </summary>
        public int CompareTo(object obj)
        {
            var t = obj as ExpansionData;
            if (t != null)
            {
                if (OrderIdentifier == t.OrderIdentifier)
                    return this.Node.Id - t.Node.Id;
                else
                    return OrderIdentifier - t.OrderIdentifier;
            }

            // For any other object, Int32.CompareTo(object) is used: null gives a positive result
            // and a non-integer throws ArgumentException.
            return this.Node.Id.CompareTo(obj);
        }
    }
}
