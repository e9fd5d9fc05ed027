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
    public interface IAccountingRecordsCardIndexFilterManager
    {
        string ActualParameters { get; set; }

        void CreateParametersFor(IUniqueElement uid);

        bool ContainsParametersFor(IUniqueElement uid);

        void AddExternalParameterTo(IUniqueElement uid, string key, string value);

        XDocument CreateParametersFromTurnoversFor(IUniqueElement uid, XDocument turnoverParams);

        string GetParametersFor(IUniqueElement uid);

        void RemoveParametersFor(IUniqueElement uid);

        void SetParametersFor(IUniqueElement uid, string parameters);

        string CreateFilterStringFor(IUniqueElement uid);

        IUniqueElement Inject(string parameters);

        IEnumerable<Tuple<string, object>> GetQueryParametersFor(IUniqueElement uid);

        string CreateFilterParamsFromTurnoversAndDTOItems(IUniqueElement uid, IEnumerable<AccountingTurnoversCardIndexDTO> collection);
    }
}
