// Stand-in for the host platform's kind of message (Sage.PL.Common.Interfaces).
namespace Sage.PL.Common.Interfaces
{
    public enum MessageType
    {
        Information,
        Warning,
        Error,
        Question,
        MBQuestion = Question,
        OK,
        OKCancel,
        Info = Information
    }
}
