// Stand-in for the host platform's application services (Sage.PL.Common.Application,
// Sage.PL.Database.Interfaces).
using System;
using System.IO;

namespace Sage.PL.Common.Application
{
    /// <summary>
    /// The scope of one operation of a form.
    /// </summary>
    public sealed class OperationContext : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Creates the host's services.
    /// </summary>
    public interface IServiceFactory
    {
    }

    public class ServiceFactory : IServiceFactory
    {
    }

    /// <summary>
    /// The folders of the host application; the user's data folder is the host's folder under the user's application data.
    /// </summary>
    public class ApplicationFolders : Sage.PL.Common.Interfaces.IApplicationFolders
    {
        public string WindowsUserApplicationDataFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Lorvomex");
    }
}

namespace Sage.PL.Database.Interfaces
{
    /// <summary>
    /// The companies the host has joined.
    /// </summary>
    public interface IJoinedCompaniesManager
    {
    }

    public class JoinedCompaniesManager : IJoinedCompaniesManager
    {
    }
}

namespace Sage.PL.Common.Interfaces
{
    /// <summary>
    /// The folders of the host application.
    /// </summary>
    public interface IApplicationFolders
    {
        string WindowsUserApplicationDataFolder { get; }
    }
}
