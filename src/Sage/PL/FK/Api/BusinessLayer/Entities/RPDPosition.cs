namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Pozycja rozliczenia podatku dochodowego (RPD) ze znacznikami PD, których konta ją wyliczają
    /// </summary>
    public class RPDPosition
    {
        public string Symbol { get; set; }

        public string Field { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Wiersz nagłówkowy grupy pozycji (jego kwota to suma pozycji grupy)
        /// </summary>
        public bool IsMain { get; set; }

        public string JpkMarkerPD { get; set; }

        public string JpkMarkerPDPB { get; set; }
    }
}
