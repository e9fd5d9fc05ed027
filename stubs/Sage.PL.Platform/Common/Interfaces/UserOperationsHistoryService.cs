// Stand-in for the host's history of the users' operations (Sage.PL.Common.Interfaces): it keeps
// the records it is given.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces
{
    /// <summary>
    /// One recorded operation.
    /// </summary>
    public class UserOperationsHistoryRecord
    {
        public string Login { get; set; }

        public string Operation { get; set; }
    }

    public interface IUserOperationsHistoryService
    {
        void AddNewRecord(string login, string category, string operation, string documentNumber, string documentDate, string contractor,
            string field1, string field2, string description, string app, int objectId, string year, string objectType, object details);
    }

    public class UserOperationsHistoryService : IUserOperationsHistoryService
    {
        public List<UserOperationsHistoryRecord> Records { get; } = new List<UserOperationsHistoryRecord>();

        public void AddNewRecord(string login, string category, string operation, string documentNumber, string documentDate, string contractor,
            string field1, string field2, string description, string app, int objectId, string year, string objectType, object details)
        {
            lock (this.Records)
            {
                this.Records.Add(new UserOperationsHistoryRecord { Login = login, Operation = operation });
            }
        }
    }
}
