// Stand-in for the host's export of the active view (Sage.PL.Common.Interfaces): the host's export
// buttons call the view that implements it.
using System;
using System.Data;

namespace Sage.PL.Common.Interfaces
{
    public interface IExport
    {
        void ExportGridDataToExcel(string fileName = "", bool exportSelectedRowsOnly = false);

        void ExportGridDataToPdf(bool smallFontSize = false, string fileName = "");

        void ExportGridDataToPdf(string[] parameters, bool smallFontSize = false, bool exportSelectedRowsOnly = false, DateTime? companyDate = null);

        DataTable ExportGridDataToDataTable();
    }
}
