using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wiersz danych szczegółowych procedury OSS (VIU-DO). W danych firmy: zapis dokumentu z procedurą OSS;
    /// w wyniku obliczenia: wiersz sekcji (20 - C.2, 30 - C.3, 50 - C.5 korekty) na poziomie <see cref="tier"/>
    /// 0 (kraj, rodzaj dostawy, stawka), 1 (waluta) lub 2 (dokument) albo suma sekcji (21, 22, 31, 32, 40, 60, 70)
    /// </summary>
    public class OSSDetailedDataDTO
    {
        public byte? section { get; set; }

        public byte? tier { get; set; }

        public string krajDostawy { get; set; }

        public string krajWysylki { get; set; }

        /// <summary>
        /// Rodzaj dostawy: "Usługi" albo "Towary"
        /// </summary>
        public string rodzajDostawy { get; set; }

        public string rodzajStawki { get; set; }

        /// <summary>
        /// Stawka VAT w procentach
        /// </summary>
        public decimal? stawka { get; set; }

        public decimal? nettoEUR { get; set; }

        public decimal? vatEUR { get; set; }

        public byte? vatMethodDifferences { get; set; }

        public double? kursEUR { get; set; }

        public string waluta { get; set; }

        public decimal? nettoWAL { get; set; }

        public decimal? vatWAL { get; set; }

        /// <summary>
        /// 1 - zapis z bufora
        /// </summary>
        public byte? zrodlo { get; set; }

        public string znacznik { get; set; }

        public DateTime? okresRejestru { get; set; }

        public DateTime? dataDokumentu { get; set; }

        public DateTime? dataOperacji { get; set; }

        public string numerEwidencyjny { get; set; }

        public string numerDokumentu { get; set; }

        public string trescDokumentu { get; set; }

        public string JPK_V7 { get; set; }

        public string kontrahentKraj { get; set; }

        public string kontrahentNIP { get; set; }

        public string kontrahentNazwa { get; set; }

        public int? kontrahentPozycja { get; set; }

        /// <summary>
        /// Rok i kwartał korygowanego okresu (zapis korekty)
        /// </summary>
        public short? korektaRok { get; set; }

        public byte? korektaKwartal { get; set; }
    }
}
