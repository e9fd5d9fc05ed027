// Stand-in for the host platform's layout settings of a dialog (Sage.PL.Common.Interfaces); the
// JPK markers dialog takes it and calls none of its members.
namespace Sage.PL.Common.Interfaces
{
    public interface ILayoutSettingsService
    {
    }
}
