// Stand-in for the host's rights of the signed-in user (Sage.PL.Users.Interfaces.Services): every
// right is answered with the value the host (a test, the example) set.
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
        public bool Allowed { get; set; } = true;

        public bool SafeVerifyAccess(string right) => this.Allowed;
    }
}
