namespace Sage.PL.FK.Api.Interfaces.Repositories.Contractors
{
    /// <summary>
    /// Kontrahenci FK
    /// </summary>
    public interface IContractorRepository
    {
        /// <summary>
        /// Kontrahent; <c>null</c> gdy brak
        /// </summary>
        Contractor ReadContractor(int id);
    }
}
