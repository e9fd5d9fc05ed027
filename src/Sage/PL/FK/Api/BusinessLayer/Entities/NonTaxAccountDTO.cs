namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Konto niestanowiące kosztu/przychodu podatkowego
    /// </summary>
    public class NonTaxAccountDTO
    {
        public string Account { get; set; }
    }
}
