// Stand-in for the host's Sage.PL.Common.Wpf.ViewModels.Base; the turnovers tree takes none of its types.
namespace Sage.PL.Common.Wpf.ViewModels.Base
{
    internal static class WpfViewModelsBase
    {
    }
}
