using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Dane procedury OSS: lata, waluty kwartału, kontrola kompletności i dane szczegółowe do VIU-DO
    /// </summary>
    public interface IOSSProcedureDataService
    {
        /// <summary>
        /// Lata dostępne w wyborze
        /// </summary>
        IEnumerable<int> GetAllYears();

        /// <summary>
        /// Waluty (poza EUR) zapisów OSS kwartału
        /// </summary>
        /// <param name="quarter">Kwartał 1-4</param>
        /// <param name="year">Rok</param>
        List<string> GetCurrenciesInQuarterlyPeriod(int quarter, int year);

        /// <summary>
        /// Zapamiętane ustawienie: czy uwzględniać zapisy z bufora
        /// </summary>
        bool GetProcedureOSSIncludeDataFromBuffer();

        void SaveProcedureOSSIncludeDataFromBufferSetting(bool includeDataFromBuffer);

        /// <summary>
        /// Czy w kwartale są zapisy OSS bez rodzaju dostawy, kraju wysyłki lub kraju dostawy
        /// </summary>
        /// <param name="buffer">1 - z zapisami z bufora</param>
        bool ExistsIncompleteOssProcedureData(byte buffer, int quarter, int year);

        /// <summary>
        /// Dane szczegółowe VIU-DO kwartału: kwoty w EUR wg kursów walut <paramref name="currencies"/>
        /// </summary>
        /// <param name="buffer">1 - z zapisami z bufora</param>
        /// <param name="guid">Identyfikator obliczenia</param>
        IEnumerable<OSSDetailedDataDTO> CalculateOSSDetailedData(byte buffer, int quarter, int year, Dictionary<string, double> currencies, Guid guid);
    }
}
