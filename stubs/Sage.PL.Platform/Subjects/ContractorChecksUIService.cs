// Stand-in for the host's contractor checks (Sage.PL.Subjects.Interfaces.Contractors.Services) and
// the VAT payers' white list server behind them: the registry of tax numbers and their accounts is
// what its caller (a test, the example host) sets.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.Repositories;

namespace Sage.PL.Subjects.Interfaces.Contractors.Services
{
    public interface IContractorChecksUIService
    {
        /// <summary>
        /// Checks each contractor's account against the VAT payers' registry; one result a pair.
        /// </summary>
        IList<ContractorSynchronizationResult<bool>> CheckContractorsBankAccountsInTaxPayersRegistry(List<KeyValuePair<int, string>> contractorIdAccountPairs);
    }

    public class ContractorChecksUIService : IContractorChecksUIService
    {
        private readonly IContractorsRepository contractorsRepository;

        public ContractorChecksUIService(IContractorsRepository contractorsRepository)
        {
            this.contractorsRepository = contractorsRepository;
        }

        /// <summary>
        /// The registry: accounts (digits only) of each registered tax number.
        /// </summary>
        public Dictionary<string, List<string>> TaxPayers { get; } = new Dictionary<string, List<string>>();

        /// <summary>
        /// An error for a contractor the host doesn't know (or without a tax number) and for an account that
        /// isn't 26 digits; otherwise whether the account is registered for the contractor's tax number.
        /// </summary>
        public IList<ContractorSynchronizationResult<bool>> CheckContractorsBankAccountsInTaxPayersRegistry(List<KeyValuePair<int, string>> contractorIdAccountPairs)
        {
            return contractorIdAccountPairs.Select(pair =>
            {
                var result = new ContractorSynchronizationResult<bool> { ContractorId = pair.Key, BankAccountNumber = pair.Value };
                string nip = this.contractorsRepository.GetContractor(pair.Key)?.NIP;
                string account = Regex.Replace(pair.Value ?? string.Empty, @"[\s-]", string.Empty);
                if (string.IsNullOrEmpty(nip))
                {
                    (result.IsError, result.ErrorCode, result.ErrorMessage) = (true, "KONTRAHENT", "Nieznany kontrahent lub brak numeru NIP");
                }
                else if (!Regex.IsMatch(account, @"^\d{26}$"))
                {
                    (result.IsError, result.ErrorCode, result.ErrorMessage) = (true, "RACHUNEK", "Niepoprawny numer rachunku");
                }
                else
                {
                    result.ResultData = this.TaxPayers.TryGetValue(nip, out List<string> accounts) && accounts.Contains(account);
                }

                return result;
            }).ToList();
        }
    }
}
