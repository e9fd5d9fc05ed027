/*
 * Adds up turnover and balance amounts over the rows selected in a tree, so that a row and one of
 * its ancestors are never both added. Arrange keeps only the selected rows that have no selected
 * ancestor, and computeSummary adds their amounts into one shared summary object. CalculateSummary
 * then reads a single column from that summary, or the number of selected nodes for the Account
 * column. Until Arrange has run, every sum stays at the zero set by the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Grid;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    internal class TreeAccountingTurnoversAggregate
    {
        private int count;                      // ilość dokładnych kont
        private AccountingTurnoversSummaryDTO summary = new AccountingTurnoversSummaryDTO(); // wynik sumowania

	/// <summary>
	/// A newer Arrange call sets this flag so that a run still in progress on another thread
	/// returns false at its next node.
	/// </summary>
	private bool cancelArrange = false;
	private object lockObject = new object();

	public TreeAccountingTurnoversAggregate()
	{
		computeSummary(new AccountingTurnoversTreeRow[0]);
	}

	public AccountingTurnoversSummaryDTO Summary { get { return summary; } }
        public int Count { get { return count; } }

	public bool Arrange(IEnumerable<TreeListNode> selectedNodes)
	{
		// The flag is raised before the lock is taken, so a run already holding the lock stops
		// early. It is cleared only once this call holds the lock, so the call does not cancel
		// itself.
		cancelArrange = true;
		lock(lockObject)
		{
			cancelArrange = false;
			return arrange(selectedNodes);
		}
	}

        private bool arrange(IEnumerable<TreeListNode> selectedNodes) 
        {
            var summaryNodes = new List<AccountingTurnoversTreeRow>();
            var currentLevelNodes = new List<AccountingTurnoversTreeRow>();
            var currentLevel = -1;

            // Nodes are sorted by level, so every possible ancestor is handled before its
            // descendants. Rows of one level are held apart and moved into summaryNodes when a
            // deeper level starts.
            foreach (var node in selectedNodes.OrderBy(node => node.Level))
            {
		if (this.cancelArrange)
			return false;

                if (currentLevel < 0)
                    currentLevel = node.Level;

                if (node.Level > currentLevel && currentLevelNodes.Any())
                {
                    summaryNodes.AddRange(currentLevelNodes);
                    currentLevelNodes.Clear();
                    currentLevel = node.Level;
                }

                var dto = (AccountingTurnoversTreeRow)node.Content;
                // Example: if a selected row with Sort values 5, 1, 0, 0, 0, 0 is already in
                // summaryNodes, a selected child with 5, 1, 2, 0, 0, 0 matches it as an ancestor
                // and is skipped.
                if (summaryNodes.Any(sn => dto.IsMyAncestor(sn)) == false)
                    currentLevelNodes.Add(dto);
            }
            if (currentLevelNodes.Any())
                summaryNodes.AddRange(currentLevelNodes);

            // Count includes the skipped descendant rows, so it can be larger than the number of
            // rows summed.
            count = selectedNodes.Count();

            // A cancelled run returns before reaching this line, so the previous summary and count
            // stay as they were.
            computeSummary(summaryNodes.ToArray());
	    return true;
        }

        /// <summary>
        /// Wylicza sumy wartości wskazanych wierszy.
        /// </summary>
        private void computeSummary(AccountingTurnoversTreeRow[] summaryNodes)
        {
            summary.DebitOpeningBalance = 0; 
            summary.CreditOpeningBalance = 0; 
            summary.DebitAmount = 0;
            summary.CreditAmount = 0;
            summary.DebitAmountYTD = 0;
            summary.CreditAmountYTD = 0;
            summary.DebitBalance = 0;
            summary.CreditBalance = 0;
            
            foreach (var row in summaryNodes)
            {
                summary.DebitOpeningBalance += row.DebitOpeningBalance;
                summary.CreditOpeningBalance += row.CreditOpeningBalance;
                summary.DebitAmount += row.DebitAmount;
                summary.CreditAmount += row.CreditAmount;
                summary.DebitAmountYTD += row.DebitAmountYTD;
                summary.CreditAmountYTD += row.CreditAmountYTD;
                summary.DebitBalance += row.DebitBalance;
                summary.CreditBalance += row.CreditBalance;
            }
        }

        /// <summary>
        /// Zwraca wyliczoną sumę dla wskazanej kolumny, a dla kolumny Account ilość kont.
        /// </summary>
        public decimal CalculateSummary(string columnName, bool accountIsInactive)
        {
            // For an inactive account, every column except Account reports zero.
            if (accountIsInactive) return columnName.Equals("Account") ? Count : 0;

            switch (columnName)
            {
                case "Account":
                    return Count;
                case "DebitOpeningBalance":
                    return summary.DebitOpeningBalance;
                case "CreditOpeningBalance":
                    return summary.CreditOpeningBalance;
                case "DebitAmount":
                    return summary.DebitAmount;
                case "CreditAmount":
                    return summary.CreditAmount;
                case "DebitAmountYTD":
                    return summary.DebitAmountYTD;
                case "CreditAmountYTD":
                    return summary.CreditAmountYTD;
                case "DebitBalance":
                    return summary.DebitBalance;
                case "CreditBalance":
                    return summary.CreditBalance;
                default:
                    return 0;
            }
        }
    }
}
