// Stand-in for the host's contractors (Sage.PL.Subjects.Interfaces.Contractors): contractors kept
// in memory, and the tax number tool.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;

namespace Sage.PL.Subjects.Interfaces.Contractors.DTO
{
    public class Address
    {
        public string Country { get; set; }
        public string Province { get; set; }
        public string Place { get; set; }
        public string PostalCode { get; set; }
        public string Street { get; set; }
        public string HouseNo { get; set; }
        public string ApartmentNo { get; set; }
    }

    public class Contractor
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string NIP { get; set; }

        /// <summary>
        /// An EU VAT payer, whose tax number starts with the country code.
        /// </summary>
        public bool VIES { get; set; }

        public Address DefaultAddress { get; set; } = new Address();
    }
}

namespace Sage.PL.Subjects.Interfaces.Contractors.Repositories
{
    public interface IContractorsRepository
    {
        /// <summary>
        /// The contractor, null when there is none with the id.
        /// </summary>
        Contractor GetContractor(int id);
    }

    public class ContractorsRepository : IContractorsRepository
    {
        public List<Contractor> Contractors { get; } = new List<Contractor>();

        public Contractor GetContractor(int id) => this.Contractors.FirstOrDefault(c => c.Id == id);
    }
}

namespace Sage.PL.Common.Business.Interfaces.Contractors.Tools
{
    public static class NipExtensions
    {
        /// <summary>
        /// The tax number without the EU country code in front, e.g. "DE 123456789" gives "123456789".
        /// </summary>
        public static string TrimNIPUECountry(this string nip)
        {
            return nip == null ? null : Regex.Replace(nip.Trim(), @"^[A-Za-z]{2}\s*", string.Empty);
        }
    }
}
