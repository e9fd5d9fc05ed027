// Stand-in for the host's rights of the signed-in user (Sage.PL.Users.Interfaces.Services): the
// user has the rights the host (a test, the example) grants.
using System.Collections.Generic;

namespace Sage.PL.Users.Interfaces.Services
{
    public interface IPermissionsManager
    {
        /// <summary>
        /// Whether the user has the right; false instead of an error.
        /// </summary>
        bool SafeVerifyAccess(string right);
    }

    public class PermissionsManager : IPermissionsManager
    {
        public HashSet<string> Granted { get; } = new HashSet<string>();

        public bool SafeVerifyAccess(string right) => this.Granted.Contains(right);
    }
}
