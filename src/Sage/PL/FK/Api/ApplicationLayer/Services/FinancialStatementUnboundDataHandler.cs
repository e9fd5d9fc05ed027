/*
 * Reads and writes the cell values of unbound tree-list columns whose rows hold
 * FinancialStatementTreeItem objects. The column's field name picks the branch. The field "Name"
 * only supplies the item's name. A field beginning with "Amount" and followed by digits maps to
 * one slot of the item's Amounts array: it is read on get requests, and on set requests it is
 * parsed and written. Other field names, and nodes that hold something other than a tree item, are
 * left without a value.
 */
using DevExpress.Xpf.Grid.TreeList;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System.Text.RegularExpressions;
using static System.Net.Mime.MediaTypeNames;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class FinancialStatementUnboundDataHandler : IFinancialStatementUnboundDataHandler
    {
        private const string NameFieldName = "Name";
      
        private const string AmountFieldPrefix = "Amount";

        /// <summary>
        /// The row object is taken from the node's content; a null node or content of another type
        /// ends the call without touching e.Value.
        /// </summary>
        public void HandleColumnData(TreeListUnboundColumnDataEventArgs e, FinancialStatementTreeItem item)
        {
            if (e.Node?.Content is not FinancialStatementTreeItem treeItem)
                return;

            if (e.Column.FieldName == NameFieldName)
            {
                HandleNameField(e, treeItem);
                return;
            }

            // Any field starting with the prefix goes on from here; HandleAmountField then decides
            // whether the rest of the name gives a usable index.
            if (e.Column.FieldName.StartsWith(AmountFieldPrefix))
            {
                HandleAmountField(e, treeItem);
                return;
            }
        }
       

        private void HandleNameField(TreeListUnboundColumnDataEventArgs e, FinancialStatementTreeItem treeItem)
        {
            // Set requests for the name column are ignored, so edits in that column never reach
            // the item.
            if (e.IsGetData)
            {
                e.Value = treeItem.Name;
            }
        }

        private void HandleAmountField(TreeListUnboundColumnDataEventArgs e, FinancialStatementTreeItem treeItem)
        {
            // The pattern is not anchored, so "Amount3" yields index 3 while "AmountTotal" fails
            // to match. A digit run too long for int, such as "Amount99999999999", fails
            // int.TryParse; both cases return without action.
            var pattern = new Regex(@"Amount(\d+)");
            var match = pattern.Match(e.Column.FieldName);

            if (!match.Success || !int.TryParse(match.Groups[1].Value, out int index))
            {
                return; 
            }
            else if (e.IsGetData)
            {
                e.Value = GetAmountValue(treeItem, index);
            }
            else if (e.IsSetData)
            {
                SetAmountValue(treeItem, index, e.Value);
            }
        }

        /// <summary>
        /// A missing array or an index outside it reads as zero; for example, index 5 against a
        /// three-element array shows 0.
        /// </summary>
        private static decimal GetAmountValue(FinancialStatementTreeItem item, int index)
        {   
            if (item.Amounts != null && index >= 0 && index < item.Amounts.Length)
            {
                return item.Amounts[index];
            }
            return decimal.Zero;
        }

        /// <summary>
        /// The value is converted through its string form, so a boxed number or numeric text both
        /// work. Null values, text that cannot be parsed and indexes out of range are dropped
        /// without changing the array.
        /// </summary>
        private static void SetAmountValue(FinancialStatementTreeItem item, int index, object value)
        {
            if (item.Amounts != null && index >= 0 && index < item.Amounts.Length && value != null)
            {
                if (decimal.TryParse(value.ToString(), out decimal decimalValue))
                {
                    item.Amounts[index] = decimalValue;
                }
            }
        }
    }
}
