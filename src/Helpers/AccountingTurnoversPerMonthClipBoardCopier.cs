/*
 * Does the same work as the accounting records copier, but for monthly accounting turnovers. The
 * base copier's columns, filter and sort order reach the queryable source, together with SQL
 * function parameters that the turnovers repository builds from the stored unique element.
 */
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using System.Data;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    class AccountingTurnoversPerMonthClipBoardCopier : CardIndexClipboardCopier
    {
        private readonly IUniqueElement uniqueElement;
        private readonly IAccountingTurnoversPerMonthCardIndexRepository accountingTurnoversPerMonthCardIndexRepository;

        public AccountingTurnoversPerMonthClipBoardCopier(IUniqueElement uniqueElement,
                ICardIndexQueryableSource queryableSource,
                IAccountingTurnoversPerMonthCardIndexRepository accountingTurnoversPerMonthCardIndexRepository,
                int textInitialCapacity) : base(queryableSource, textInitialCapacity)
        {
            this.uniqueElement = uniqueElement;
            this.accountingTurnoversPerMonthCardIndexRepository = accountingTurnoversPerMonthCardIndexRepository;
        }

        /// <summary>
        /// Called by the base copier to fetch the table; the unique element fixed at construction
        /// decides which function parameters are sent with every read.
        /// </summary>
        protected override DataTable ReadDataTable(RawDataUseParameters rawDataUseParameters)
        {
            return queryableSource.GetDataTable(rawDataUseParameters.Columns,
                rawDataUseParameters.Where,
                rawDataUseParameters.ColumnsToSort,
                rawDataUseParameters.ColumnsSortedDescending,
                accountingTurnoversPerMonthCardIndexRepository.GetSqlFunctionDbParameters(uniqueElement));
        }
    }
}
