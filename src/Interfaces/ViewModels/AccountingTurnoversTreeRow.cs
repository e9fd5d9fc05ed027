namespace Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels
{
    /// <summary>
    /// Wiersz drzewa obrotów kont
    /// </summary>
    public class AccountingTurnoversTreeRow
    {
        /// <summary>
        /// Numery segmentów konta do sortowania (Sort0 - segment syntetyczny, 0 - brak segmentu)
        /// </summary>
        public int Sort0 { get; set; }

        public int Sort1 { get; set; }

        public int Sort2 { get; set; }

        public int Sort3 { get; set; }

        public int Sort4 { get; set; }

        public int Sort5 { get; set; }
    }
}
