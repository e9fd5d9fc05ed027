/*
 * Extends the shared per-window parameter contract with two ways to build parameters for a records
 * window from a turnovers window, either from its XML parameters or from its turnover rows, plus
 * query parameters derived for a given window.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Menadżer parametrów (XML) okien zapisów na kontach, po jednym zestawie na okno
    /// </summary>
    public interface IAccountingRecordsCardIndexFilterManager : ICardIndexFilterManager
    {
        string ActualParameters { get; set; }

        XDocument CreateParametersFromTurnoversFor(IUniqueElement uid, XDocument turnoverParams);

        IEnumerable<Tuple<string, object>> GetQueryParametersFor(IUniqueElement uid);

        string CreateFilterParamsFromTurnoversAndDTOItems(IUniqueElement uid, IEnumerable<AccountingTurnoversCardIndexDTO> collection);
    }
}
