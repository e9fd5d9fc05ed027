/*
 * Pairs a tree node waiting to be expanded with its expand condition and ids, and orders entries
 * by OrderIdentifier, then by node Id, so sorting gives processing order.
 */
using DevExpress.Data.TreeList;
using DevExpress.Xpf.Grid;
using System;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    class ExpansionData : IComparable
    {
        public TreeListNode Node;
        public ExpandConditionAction Condition;
        public int OperationId;
        public int OrderIdentifier;
        public ExpansionData(TreeListNode node, ExpandConditionAction condition, int operationId, int orderIdentifier)
        {
            Node = node;
            Condition = condition;
            OperationId = operationId;
            OrderIdentifier = orderIdentifier;
        }
        public int CompareTo(object obj)
        {
            ExpansionData other = obj as ExpansionData;
            if (other != null)
            {
                if (OrderIdentifier == other.OrderIdentifier)
                {
                    return Node.Id - other.Node.Id;
                }
                else
                {
                    // Example: OrderIdentifier 1 against 3 gives -2, so the first sorts earlier.
                    return OrderIdentifier - other.OrderIdentifier;
                }
            }
            else
            {
                // Any other object is compared against the node Id as an int; null yields a
                // positive result.
                return Node.Id.CompareTo(obj);
            }
        }
    }
}
