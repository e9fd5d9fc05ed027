// Stand-in for the host platform's application services (Sage.PL.Common.Application,
// Sage.PL.Database.Interfaces).
using System;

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
