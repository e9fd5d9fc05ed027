// Stand-in for the host's result of a contractor's check against an outside registry
// (Sage.PL.Subjects.Interfaces.Contractors.DTO).
namespace Sage.PL.Subjects.Interfaces.Contractors.DTO
{
    public class ContractorSynchronizationResult<T>
    {
        public int ContractorId { get; set; }

        /// <summary>
        /// The account as it was sent.
        /// </summary>
        public string BankAccountNumber { get; set; }

        public bool IsError { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public T ResultData { get; set; }
    }
}
