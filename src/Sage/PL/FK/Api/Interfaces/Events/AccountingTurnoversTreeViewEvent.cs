using Prism.Events;
using Sage.PL.App.Interfaces;

namespace Sage.PL.FK.Api.Interfaces.Events
{
    /// <summary>
    /// Wybrano (Enter) konto w drzewie obrotów
    /// </summary>
    public class AccountingTurnoversTreeViewEvent : PubSubEvent<AccountingTurnoversTreeViewEventArgs>
    {
    }

    public class AccountingTurnoversTreeViewEventArgs
    {
        public AccountingTurnoversTreeViewEventArgs(object sender, string account, IUniqueElement window)
        {
            this.Sender = sender;
            this.Account = account;
            this.Window = window;
        }

        public object Sender { get; }

        /// <summary>
        /// Numer wybranego konta
        /// </summary>
        public string Account { get; }

        /// <summary>
        /// Okno drzewa, w którym wybrano konto
        /// </summary>
        public IUniqueElement Window { get; }
    }
}
