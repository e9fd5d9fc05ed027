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

    public class CompanyData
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
        CompanyData GetCompanyData();
    }

    public class CompanyDataService : ICompanyDataService
    {
        public CompanyData CompanyData { get; set; } = new CompanyData();

        public CompanyData GetCompanyData() => this.CompanyData;
    }
}
