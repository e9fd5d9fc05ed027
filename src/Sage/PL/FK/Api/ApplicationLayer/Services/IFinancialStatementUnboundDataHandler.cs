/*
 * Contract for supplying unbound tree-list column values from a financial-statement tree item,
 * given the grid's event arguments.
 */
using DevExpress.Xpf.Grid.TreeList;
using Sage.PL.FK.Api.ViewLayer.ViewModel;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public interface IFinancialStatementUnboundDataHandler
    {
        void HandleColumnData(TreeListUnboundColumnDataEventArgs e, FinancialStatementTreeItem item);
    }
}
