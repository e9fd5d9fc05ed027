// Stand-in for the host's history of the users' operations (Sage.PL.Common.Interfaces.UserOperationsHistory):
// a row of the history and the module's service that shows the object it names.
namespace Sage.PL.Common.Interfaces.UserOperationsHistory
{
    public class UserOperationsHistoryCardIndexDTO
    {
        /// <summary>
        /// The kind of the object, e.g. "Dokument" or "Kontrahent".
        /// </summary>
        public string Category { get; set; }

        public int? ObjectId { get; set; }

        /// <summary>
        /// The financial year of the object.
        /// </summary>
        public int? RokId { get; set; }
    }

    /// <summary>
    /// Shows the object of a history row; each module registers its own.
    /// </summary>
    public interface IUserOperationsHistoryObjectDetailsUIService
    {
        void ShowObjectView(UserOperationsHistoryCardIndexDTO record);
    }
}
