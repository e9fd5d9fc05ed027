// Stand-in for the DevExpress event that lets a handler replace a grid's filter.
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
