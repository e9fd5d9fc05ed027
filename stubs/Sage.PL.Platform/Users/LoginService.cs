// Stand-in for the host's sign-in (Sage.PL.Users.Interfaces.Services): no one signs in here; the
// current user is whoever the host (a test, the example) sets.
namespace Sage.PL.Users.Interfaces
{
    /// <summary>
    /// A signed-in user.
    /// </summary>
    public class User
    {
        public int Id { get; set; }

        /// <summary>
        /// Login, np. "DOMENA\\jan"
        /// </summary>
        public string Login { get; set; }
    }
}

namespace Sage.PL.Users.Interfaces.Services
{
    using Sage.PL.Users.Interfaces;

    /// <summary>
    /// Gives the signed-in user.
    /// </summary>
    public interface ILoginService
    {
        User CurrentUser { get; }
    }

    /// <summary>
    /// Returns the user it was given.
    /// </summary>
    public class LoginService : ILoginService
    {
        public User CurrentUser { get; set; }
    }
}
