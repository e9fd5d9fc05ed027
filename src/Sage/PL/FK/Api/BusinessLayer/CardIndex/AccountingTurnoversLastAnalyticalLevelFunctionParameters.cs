/*
 * Reuses the account-turnover argument list and appends the window's unique id as an eleventh
 * value. Both parameters and uid are set by Initialize.
 */
using System.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.BusinessLayer.CardIndex
{
    /// <summary>
    /// Parametry funkcji SQL obrotów na ostatnim poziomie analityki: jak dla obrotów kont, z identyfikatorem okna na końcu
    /// </summary>
    public class AccountingTurnoversLastAnalyticalLevelFunctionParameters : AccountingTurnoverFunctionParameters, IAccountingTurnoversLastAnalyticalLevelFunctionParameters
    {
        private IUniqueElement uid;

        public AccountingTurnoversLastAnalyticalLevelFunctionParameters(IDateProvider dateProvider) : base(dateProvider)
        {
        }

        public void Initialize(AccountingTurnoversLastAnalyticalLevelParameters parameters, IUniqueElement uid)
        {
            // Stores the parameters through the inherited Initialize, so the base array can be
            // built.
            this.Initialize(parameters);
            this.uid = uid;
        }

        /// <summary>
        /// This hides the base method with new rather than overriding it. Through a base-class
        /// reference the ten-value base array is returned instead.
        /// </summary>
        public new object[] GetSqlFunctionParameters()
        {
            // A null uid still appends a null element, so there are always eleven values.
            return base.GetSqlFunctionParameters().Concat(new object[] { this.uid?.UniqueId }).ToArray();
        }
    }
}
