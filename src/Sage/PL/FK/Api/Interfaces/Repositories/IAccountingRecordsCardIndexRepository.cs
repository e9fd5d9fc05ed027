using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium kartoteki zapisów na kontach
    /// </summary>
    public interface IAccountingRecordsCardIndexRepository
    {
        /// <summary>
        /// Zapis parametrów okna (wg Uid); <c>false</c> gdy nie zapisano
        /// </summary>
        bool UpdateAccountingRecordParametersSettings(XDocument parameters);

        /// <summary>
        /// Przygotowanie dla okna (wg Uid) zapisów BO albo składników BO, zależnie od parametru ShowComponentsBO
        /// </summary>
        void FillAccountingRecordsBOORComponentsBO(XDocument parameters);

        /// <summary>
        /// Usunięcie przygotowanych dla okna zapisów BO (składników BO) i jego parametrów
        /// </summary>
        void DeleteFromAccountingRecordsBOORComponentsBO(string uniqueId);

        /// <summary>
        /// Parametry funkcji zapisów okna: @showOffsetAccounts, @showRecordFeatures, @uniqueId, @sessionId
        /// </summary>
        IEnumerable<SqlParameter> GetSqlFunctionDbParameters(IUniqueElement uniqueElement);

        /// <summary>
        /// Zapisy okna (funkcja kartoteki) dla parametrów zapytania menadżera filtrów (GetQueryParametersFor)
        /// </summary>
        List<AccountingRecordsCardIndexDTO> ReadAccountingRecordsFor(IEnumerable<Tuple<string, object>> queryParameters);

        /// <summary>
        /// Sumy zapisów wskazanych podzapytaniem, po jednym wierszu na walutę
        /// </summary>
        List<AccountingRecordsCardIndexDTO> ReadAccountingRecordsSummaryFor(AccountingRecordsCardIndexRepositoryRequest request);
    }
}
