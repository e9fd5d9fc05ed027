using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.Models;

namespace Sage.PL.FK.Api.Interfaces.Providers
{
    /// <summary>
    /// Zestawienie przelewów z zaznaczonych pozycji weryfikacji rachunków na białej liście
    /// </summary>
    public interface IRepSummaryBankTransferHelper
    {
        void PreviewReport(IList<WhiteListAccountsVerificationData2> dataIncome, string bankAccount, string bankName, DateTime transferDate);

        void EditReport(IList<WhiteListAccountsVerificationData2> dataIncome, string bankAccount, string bankName, DateTime transferDate);
    }
}
