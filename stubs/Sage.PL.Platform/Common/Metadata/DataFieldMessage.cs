// Stand-in for the host's validation message of a form field (Sage.PL.Common.Metadata.API.DTO).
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
