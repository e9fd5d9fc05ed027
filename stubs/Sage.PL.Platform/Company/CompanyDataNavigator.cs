// Stand-in for the host's company data (Sage.PL.Company.Interfaces): the company's name, tax number
// and address (Sage.PL.Company.Interfaces.DTO), as the host supplies them.
using System;
using Sage.PL.Company.Interfaces.DTO;

namespace Sage.PL.Company.Interfaces.Repositories
{
    public interface ICompanyDataNavigator
    {
        /// <summary>
        /// The company's data valid on the date.
        /// </summary>
        CompanyData GetCompanyData(DateTime date);
    }
}

namespace Sage.PL.Company.Interfaces.DependencyInjection
{
    // The company module's registrations; the turnovers tree takes none of its types.
    internal static class CompanyRegistrations
    {
    }
}
