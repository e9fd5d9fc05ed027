// Plain stand-in for DevExpress.Data: the grid's filter that a handler may replace before it is
// applied, and the proxy of a row read on another thread.
using System;
using DevExpress.Data.Filtering;

namespace DevExpress.Data
{
    public class SubstituteFilterEventArgs : EventArgs
    {
        public SubstituteFilterEventArgs(CriteriaOperator filter)
        {
            this.Filter = filter;
        }

        public CriteriaOperator Filter { get; set; }
    }
}

namespace DevExpress.Data.Async.Helpers
{
    /// <summary>
    /// A row of an asynchronous source, shown on the grid's thread.
    /// </summary>
    public class ReadonlyThreadSafeProxyForObjectFromAnotherThread
    {
        public ReadonlyThreadSafeProxyForObjectFromAnotherThread(object originalRow)
        {
            this.OriginalRow = originalRow;
        }

        public object OriginalRow { get; }
    }
}
