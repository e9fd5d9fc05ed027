using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Providers
{
    /// <summary>
    /// Bieżący wpis EDP okna (kontekst poleceń EDP)
    /// </summary>
    public interface IEDPContextHolder
    {
        bool HasEDPContext { get; }

        EDPEntryCardIndexDTO GetEDPContext();

        void SetEDPContext(EDPEntryCardIndexDTO dtoContext);
    }
}
