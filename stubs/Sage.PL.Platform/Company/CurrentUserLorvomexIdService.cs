// Stand-in for the host's company services (Sage.PL.Company.Interfaces.Services): the signed-in
// user's account in the maker's cloud, as the host sets it.
namespace Sage.PL.Company.Interfaces.Services
{
    public interface ICurrentUserLorvomexIdService
    {
        string UserName { get; }
    }

    public class CurrentUserLorvomexIdService : ICurrentUserLorvomexIdService
    {
        public string UserName { get; set; }
    }
}
