using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Kursy EBC walut na kwartały procedury OSS
    /// </summary>
    public interface IECBCurrencyRatesRepository
    {
        /// <summary>
        /// Zapisane kursy podanych walut na kwartał
        /// </summary>
        IEnumerable<ECBCurrencyRate> ReadExchangeRates(int quarter, int year, IEnumerable<string> currencies);

        /// <summary>
        /// Zapisuje kursy walut (waluta - kurs) na kwartał
        /// </summary>
        void UpdateExchangeRates(int quarter, int year, Dictionary<string, double> rates);
    }
}
