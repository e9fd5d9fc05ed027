// Stand-in for the host's company data (Sage.PL.Company.Interfaces): returns the company that the
// host (a test, the example) set.
namespace Sage.PL.Company.Interfaces.DTO
{
    public class AddressDTO
    {
        public string PostCode { get; set; }

        public string City { get; set; }

        public string Street { get; set; }

        public string HouseNo { get; set; }

        public string ApartmentNo { get; set; }
    }

    public class CompanyDataDTO
    {
        public string Name { get; set; }

        public string Nip { get; set; }

        public AddressDTO Address { get; set; } = new AddressDTO();
    }
}

namespace Sage.PL.Company.Interfaces.Services
{
    using Sage.PL.Company.Interfaces.DTO;

    public interface ICompanyDataService
    {
        CompanyDataDTO GetCompanyData();
    }

    public class CompanyDataService : ICompanyDataService
    {
        public CompanyDataDTO CompanyData { get; set; } = new CompanyDataDTO();

        public CompanyDataDTO GetCompanyData() => this.CompanyData;
    }
}
