// Stand-in for the host's zoom contract (Sage.PL.Common.Controls): a view whose areas the host zooms.
namespace Sage.PL.Common.Controls
{
    public interface ICustomZoomAreas
    {
    }
}
