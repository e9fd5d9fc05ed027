// Stand-in for the host's clock (Sage.PL.Common.Interfaces); the host hands it in.
namespace Sage.PL.Common.Interfaces
{
    public interface IDateTimeProvider
    {
    }
}
