namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Ustawienia okna kont niepodatkowych użytkownika w roku
    /// </summary>
    public class NonTaxAccountsParamsViewSettings
    {
        public bool IncludeBuffer { get; set; }

        public bool IncludeFinancialResults { get; set; }
    }
}
