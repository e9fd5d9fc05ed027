using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Okna procedury OSS
    /// </summary>
    public interface IOssProcedureUIService
    {
        /// <summary>
        /// Otwiera arkusz danych do VIU-DO
        /// </summary>
        /// <param name="data">Dane szczegółowe</param>
        /// <param name="period">Kwartał liczony od 0</param>
        /// <param name="year">Rok</param>
        void ShowOSSDataProcedureViewer(IEnumerable<OSSDetailedDataDTO> data, short period, short year);
    }
}
