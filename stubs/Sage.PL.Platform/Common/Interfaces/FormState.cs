// Stand-in for the host platform's form states (Sage.PL.Common.Interfaces).
namespace Sage.PL.Common.Interfaces
{
    /// <summary>
    /// How a form is opened.
    /// </summary>
    public enum FormState
    {
        View,
        Edit
    }
}
