using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Sage.PL.App.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Repozytorium drzewa obrotów kont
    /// </summary>
    public interface IAccountingTurnoversTreeCardIndexRepository
    {
        /// <summary>
        /// Pozycje najwyższego poziomu: konta objęte parametrami okna
        /// </summary>
        Task<IEnumerable<AccountingTurnoversCardIndexDTO>> ReadPositions(IUniqueElement uniqueElement, CancellationToken token);

        /// <summary>
        /// Konta podrzędne konta wskazanego numerami segmentów (Sort0 - Sort5) pozycji
        /// </summary>
        Task<IEnumerable<AccountingTurnoversCardIndexDTO>> ReadChildrenPositions(AccountingTurnoversCardIndexDTO parent, IUniqueElement uniqueElement, CancellationToken token);

        /// <summary>
        /// Bieżące parametry okna
        /// </summary>
        AccountingTurnoverParameters GetCurrentWindowParams(IUniqueElement uniqueElement);

        /// <summary>
        /// Wiersze kartoteki obrotów kont (funkcja kartoteki): obroty kont objętych parametrami funkcji okna i ich kont analitycznych
        /// </summary>
        /// <param name="functionParameters">Parametry funkcji okna z menadżera filtra obrotów; brak - brak wierszy</param>
        IEnumerable<AccountingTurnoversCardIndexDTO> ReadTurnovers(object[] functionParameters);
    }
}
