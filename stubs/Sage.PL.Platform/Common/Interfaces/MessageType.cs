// Stand-in for the host platform's message kinds (Sage.PL.Common.Interfaces).
namespace Sage.PL.Common.Interfaces
{
    /// <summary>
    /// The kind of a message, shown by its icon.
    /// </summary>
    public enum MessageType
    {
        Info,
        Question,
        Error
    }
}
