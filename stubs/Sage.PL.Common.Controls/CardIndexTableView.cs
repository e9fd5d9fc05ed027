// Plain stand-in for the host's card index grid view (Sage.PL.Common.Controls).
using DevExpress.Xpf.Grid;

namespace Sage.PL.Common.Controls
{
    public class CardIndexTableView : TableView
    {
    }
}
