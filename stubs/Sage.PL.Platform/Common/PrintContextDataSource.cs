// Stand-in for the host's print context (Sage.PL.Common.Interfaces): the data of a printout.
namespace Sage.PL.Common.Interfaces
{
    public interface IPrintContextDataSource
    {
    }
}
