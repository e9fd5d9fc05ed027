using System.Collections.Generic;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Ustawienia kont niestanowiących kosztów/przychodów podatkowych
    /// </summary>
    public class NonTaxAccountsSettings
    {
        public List<NonTaxAccountDTO> Accounts { get; set; }
    }
}
