// Stand-in for the host platform's mark of a view that zooms its own areas (Sage.PL.App.Interfaces).
namespace Sage.PL.App.Interfaces
{
    public interface ICustomZoomAreas
    {
    }
}
