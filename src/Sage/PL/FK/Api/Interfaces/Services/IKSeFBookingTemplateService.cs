using System.Threading.Tasks;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Wzorce księgowania faktur KSeF
    /// </summary>
    public interface IKSeFBookingTemplateService
    {
        /// <summary>
        /// Po usunięciu wzorca: kontrahenci, którym był przypisany, zostają bez wzorca
        /// </summary>
        Task ProcessBookingTemplateDeletedAsync(int templateId);
    }
}
