// Stand-in for the host's contractor bank account (Sage.PL.Subjects.Interfaces.Contractors.DTO).
using System;

namespace Sage.PL.Subjects.Interfaces.Contractors.DTO
{
    public class BankAccount
    {
        public int Id { get; set; }

        public string AccountNo { get; set; }

        /// <summary>
        /// On the VAT payers' white list; null when not checked.
        /// </summary>
        public bool? WhiteList { get; set; }

        public DateTime? WhiteListDate { get; set; }
    }
}
