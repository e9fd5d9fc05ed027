// Stand-in for the host's contract of a view it shows (Sage.PL.Common.Interfaces): the question
// before closing.
namespace Sage.PL.Common.Interfaces
{
    /// <summary>
    /// A view that the host asks before it closes it.
    /// </summary>
    public interface IAskBeforeClose
    {
        bool CanClose();
    }
}

namespace Sage.PL.Common.Interfaces.USC
{
    // The host's user screen controls; the view layer names the namespace without using its types.
    internal static class UscNamespace
    {
    }
}
