// Stand-in for the host's kinds of data change (Sage.PL.Common.Business.Interfaces.Common).
namespace Sage.PL.Common.Business.Interfaces.Common
{
    public enum DataChangeType
    {
        Adding,
        Editing
    }
}
