// Stand-in for the host platform's zoom marker (Sage.PL.App.Interfaces): a view whose areas the
// host zooms itself; it has no members.
namespace Sage.PL.App.Interfaces
{
    public interface ICustomZoomAreas
    {
    }
}
