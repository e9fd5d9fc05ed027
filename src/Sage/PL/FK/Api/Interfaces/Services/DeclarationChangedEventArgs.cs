/*
 * Carries the payload of the declarations service's changed-declaration event: the declaration id,
 * the kind of change and whether the change came from this workstation. All three are read-only
 * once the constructor has set them.
 */
using System;
using Sage.PL.Common.Business.Interfaces.Common;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Zmiana deklaracji
    /// </summary>
    public class DeclarationChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Stores the values exactly as given and checks none of them.
        /// </summary>
        public DeclarationChangedEventArgs(int declarationId, DataChangeType changeType, bool localChange)
        {
            this.DeclarationId = declarationId;
            this.ChangeType = changeType;
            this.LocalChange = localChange;
        }

        public int DeclarationId { get; }

        public DataChangeType ChangeType { get; }

        /// <summary>
        /// Zmiana z tego stanowiska
        /// </summary>
        public bool LocalChange { get; }
    }
}
