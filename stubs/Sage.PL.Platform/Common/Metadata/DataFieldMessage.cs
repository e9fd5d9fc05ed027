// Stand-in for the host platform's form message (Sage.PL.Common.Metadata.API.DTO): a message about
// a field of a form's data.
namespace Sage.PL.Common.Metadata.API.DTO
{
    public class DataFieldMessage
    {
        public DataFieldMessage(string message, string dataXPath, MessageSeverity severity)
        {
            this.Message = message;
            this.DataXPath = dataXPath;
            this.Severity = severity;
        }

        public string Message { get; }

        public string DataXPath { get; }

        public MessageSeverity Severity { get; }
    }
}
