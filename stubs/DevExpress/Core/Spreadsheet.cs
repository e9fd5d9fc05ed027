// Stand-in for DevExpress.Spreadsheet; the turnovers tree view takes none of its types.
namespace DevExpress.Spreadsheet
{
    internal static class SpreadsheetCore
    {
    }
}
