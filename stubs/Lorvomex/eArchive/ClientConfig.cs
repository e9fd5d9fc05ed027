// Stand-in for the maker's KSeF e-archive (Lorvomex.PL.Common.eArchive.API.Interfaces): the
// company's cloud account, as the host sets it.
namespace Lorvomex.PL.Common.eArchive.API.Interfaces
{
    public interface IClientConfig
    {
        string CompanyNip { get; }

        string CompanyEnvironmentId { get; }

        string OrganizationEnvironmentId { get; }
    }

    public class ClientConfig : IClientConfig
    {
        public string CompanyNip { get; set; }

        public string CompanyEnvironmentId { get; set; }

        public string OrganizationEnvironmentId { get; set; }
    }
}
