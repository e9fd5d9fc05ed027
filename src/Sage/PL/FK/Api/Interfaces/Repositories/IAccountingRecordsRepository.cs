namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium zapisów księgowych
    /// </summary>
    public interface IAccountingRecordsRepository
    {
    }
}
