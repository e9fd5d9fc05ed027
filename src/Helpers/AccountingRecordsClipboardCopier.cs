/*
 * Supplies the rows copied to the clipboard from the accounting records card index. The base
 * copier's column, filter and sort settings go to the queryable source, along with SQL function
 * parameters that the repository builds from the unique element given at construction.
 */
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Repositories;
using System.Data;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    class AccountingRecordsClipboardCopier : CardIndexClipboardCopier
    {
        private readonly IUniqueElement uniqueElement;
        private readonly IAccountingRecordsCardIndexRepository accountingRecordsCardIndexRepository;

        public AccountingRecordsClipboardCopier(IUniqueElement uniqueElement,
                ICardIndexQueryableSource queryableSource,
                IAccountingRecordsCardIndexRepository accountingRecordsCardIndexRepository,
                int textInitialCapacity) : base(queryableSource, textInitialCapacity)
        {
            this.uniqueElement = uniqueElement;
            this.accountingRecordsCardIndexRepository = accountingRecordsCardIndexRepository;
        }

        /// <summary>
        /// Overrides the base read so that the query also carries the repository's SQL function
        /// parameters for the stored unique element; the other four arguments pass through
        /// unchanged.
        /// </summary>
        protected override DataTable ReadDataTable(RawDataUseParameters rawDataUseParameters)
        {
            return queryableSource.GetDataTable(rawDataUseParameters.Columns,
                rawDataUseParameters.Where,
                rawDataUseParameters.ColumnsToSort,
                rawDataUseParameters.ColumnsSortedDescending,
                accountingRecordsCardIndexRepository.GetSqlFunctionDbParameters(uniqueElement));
        }
    }
}
