/*
 * Acts as the card index grid for the tests: the selection is a list of ids, the status is
 * whatever the last Raise set, and the SQL subquery lists those ids literally.
 */
using System;
using System.Collections.Generic;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.Common.Interfaces.CardIndex;

namespace Sage.PL.FK.Api.ViewLayer.Tests.CardIndex
{
    /// <summary>
    /// The host's grid: a selection of rows by their ids.
    /// </summary>
    internal class SelectedRows : ICardIndexGrid
    {
        public List<int> Ids { get; } = new List<int>();

        public SelectionStatus SelectionStatus { get; private set; }

        public int SelectedRowsCount => this.Ids.Count;

        public event EventHandler RowSelectionChanged;

        public void Raise(SelectionStatus status)
        {
            // The status is set before the event fires, so handlers read the new status.
            this.SelectionStatus = status;
            this.RowSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public string PrepareSqlSubqueryWithParameters(bool selection, string keyColumnAlias, string inputParameters)
            => $"SELECT {keyColumnAlias} FROM CardIndex({inputParameters}) WHERE {keyColumnAlias} IN ({string.Join(",", this.Ids)})";

        public string PrepareSqlSubquery(bool selection, string keyColumnAlias) => this.PrepareSqlSubqueryWithParameters(selection, keyColumnAlias, string.Empty);

        /// <summary>
        /// Raises the ClearSelection status but keeps the ids in the list.
        /// </summary>
        public void ClearSelection() => this.Raise(SelectionStatus.ClearSelection);

        public void SetFocus()
        {
        }
    }
}
