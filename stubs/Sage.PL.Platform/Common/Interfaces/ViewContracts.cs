// Stand-in for the host's contracts of a view it shows (Sage.PL.Common.Interfaces): the question
// before closing and the zoom areas.
namespace Sage.PL.Common.Interfaces
{
    /// <summary>
    /// A view that the host asks before it closes it.
    /// </summary>
    public interface IAskBeforeClose
    {
        bool CanClose();
    }

    /// <summary>
    /// A view that chooses its own zoom areas.
    /// </summary>
    public interface ICustomZoomAreas
    {
    }
}

namespace Sage.PL.Common.Interfaces.USC
{
    // The host's user screen controls; the view layer names the namespace without using its types.
    internal static class UscNamespace
    {
    }
}
