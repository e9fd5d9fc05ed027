// Stand-in for the host's rights (Sage.PL.Users.Interfaces.Services): a user has the rights its
// caller (a test, the example host) granted.
using System.Collections.Generic;
using Sage.PL.Users.Interfaces;

namespace Sage.PL.Users.Interfaces.Services
{
    public interface IPermissionsManager
    {
        /// <summary>
        /// Whether the user has the right, e.g. "{'Symfonia':'DEK_KWT','SymfoniaERP':'DEK_KWT'}".
        /// </summary>
        bool VerifyAccess(User user, string right);

        /// <summary>
        /// Whether the signed-in user has the right; false instead of an error.
        /// </summary>
        bool SafeVerifyAccess(string right);
    }

    public class PermissionsManager : IPermissionsManager
    {
        public HashSet<string> Granted { get; } = new HashSet<string>();

        public bool VerifyAccess(User user, string right) => user != null && this.Granted.Contains(right);

        /// <summary>
        /// The rights asked of the signed-in user.
        /// </summary>
        public List<string> Asked { get; } = new List<string>();

        public bool SafeVerifyAccess(string right)
        {
            this.Asked.Add(right);
            return this.Granted.Contains(right);
        }
    }
}
