// Stand-in for the host's dynamic dialogs (Sage.PL.Common.Interfaces.DynamicDialogs): the provider
// that the code asks for a dialog builder.
namespace Sage.PL.Common.Interfaces.DynamicDialogs
{
    /// <summary>
    /// Creates the builders of the host's message, question and progress dialogs.
    /// </summary>
    public interface IDynamicDialogProvider
    {
        IDynamicDialogBuilder CreateBuilder();
    }
}
