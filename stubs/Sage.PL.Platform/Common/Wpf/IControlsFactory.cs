// Stand-in for the host's factory of views (Sage.PL.Common.Wpf.Interfaces); the host hands it in.
namespace Sage.PL.Common.Wpf.Interfaces
{
    public interface IControlsFactory
    {
        /// <summary>
        /// A new view with its view model and services from the container.
        /// </summary>
        T Create<T>();
    }
}
