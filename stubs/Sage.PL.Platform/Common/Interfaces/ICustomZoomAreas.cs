// Stand-in for the host's marker of a view that zooms its own areas (Sage.PL.Common.Interfaces).
namespace Sage.PL.Common.Interfaces
{
    public interface ICustomZoomAreas
    {
    }
}
