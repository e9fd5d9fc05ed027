// Stand-in for the host platform's base of view models that validate (Sage.PL.Common.Wpf.ViewModel).
namespace Sage.PL.Common.Wpf.ViewModel
{
    public abstract class ViewModelValidationBase : ViewModelBase
    {
    }
}
