using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Dane procedury OSS z zapisów OSS danych firmy; ustawienie bufora zostaje w pamięci
    /// </summary>
    public class OSSProcedureDataService : IOSSProcedureDataService
    {
        /// <summary>
        /// Rodzaj dostawy usług; pozostałe to dostawy towarów
        /// </summary>
        private const string ServicesKind = "Usługi";

        /// <summary>
        /// Kraj identyfikacji: dostawy wysłane z niego idą do sekcji C.2, pozostałe do C.3
        /// </summary>
        private const string IdentificationCountry = "PL";

        private readonly CompanyData companyData;

        private bool includeDataFromBuffer = true;

        public OSSProcedureDataService(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        /// <summary>
        /// Lata obrachunkowe firmy
        /// </summary>
        public IEnumerable<int> GetAllYears() => this.companyData.FinancialYears.Select(y => y.BeginDate.Year).Distinct().OrderBy(y => y).ToList();

        public List<string> GetCurrenciesInQuarterlyPeriod(int quarter, int year)
            => this.Records(1, quarter, year).Select(r => r.waluta).Where(c => !string.IsNullOrEmpty(c) && c != "EUR").Distinct().OrderBy(c => c).ToList();

        public bool GetProcedureOSSIncludeDataFromBuffer() => this.includeDataFromBuffer;

        public void SaveProcedureOSSIncludeDataFromBufferSetting(bool includeDataFromBuffer) => this.includeDataFromBuffer = includeDataFromBuffer;

        public bool ExistsIncompleteOssProcedureData(byte buffer, int quarter, int year) => this.Records(buffer, quarter, year).Any(r => !IsComplete(r));

        /// <summary>
        /// Kompletne zapisy kwartału przeliczone na EUR (kwota w walucie / kurs; EUR po kursie 1), w kolejności drzewa:
        /// sekcje 20, 30 i 50 (korekty), w każdej grupa poziomu 0, jej waluty (poziom 1), a pod każdą jej dokumenty (poziom 2);
        /// dalej sumy VAT: 21/22 i 31/32 (usługi/towary sekcji C.2 i C.3), 40 (razem), przy korektach 60 (wg kraju dostawy)
        /// i 70 (do wpłaty, z korektami). Obliczenie zostaje w pamięci, więc <paramref name="guid"/> niczego nie wskazuje.
        /// </summary>
        public IEnumerable<OSSDetailedDataDTO> CalculateOSSDetailedData(byte buffer, int quarter, int year, Dictionary<string, double> currencies, Guid guid)
        {
            List<OSSDetailedDataDTO> records = this.Records(buffer, quarter, year).Where(IsComplete).Select(r => Converted(r, currencies)).ToList();
            List<OSSDetailedDataDTO> current = records.Where(r => r.korektaRok == null).ToList();
            List<OSSDetailedDataDTO> corrections = records.Where(r => r.korektaRok != null).ToList();
            Func<OSSDetailedDataDTO, bool> fromIdentificationCountry = r => r.krajWysylki == IdentificationCountry;
            Func<OSSDetailedDataDTO, bool> services = r => r.rodzajDostawy == ServicesKind;

            var result = new List<OSSDetailedDataDTO>();
            result.AddRange(Section(20, current.Where(fromIdentificationCountry)));
            result.AddRange(Section(30, current.Where(r => !fromIdentificationCountry(r))));
            result.AddRange(Section(50, corrections));
            result.Add(Total(21, current.Where(r => fromIdentificationCountry(r) && services(r))));
            result.Add(Total(22, current.Where(r => fromIdentificationCountry(r) && !services(r))));
            result.Add(Total(31, current.Where(r => !fromIdentificationCountry(r) && services(r))));
            result.Add(Total(32, current.Where(r => !fromIdentificationCountry(r) && !services(r))));
            result.Add(Total(40, current));
            if (corrections.Any())
            {
                result.AddRange(records.GroupBy(r => r.krajDostawy).OrderBy(g => g.Key).Select(g => Total(60, g, g.Key)));
            }

            result.Add(Total(70, records));
            return result;
        }

        /// <summary>
        /// Zapisy OSS kwartału; bez bufora (<paramref name="buffer"/> 0) pomija zapisy z bufora
        /// </summary>
        private IEnumerable<OSSDetailedDataDTO> Records(byte buffer, int quarter, int year)
            => this.companyData.OssRecords.Where(r => r.okresRejestru?.Year == year && (r.okresRejestru.Value.Month + 2) / 3 == quarter && (buffer == 1 || r.zrodlo != 1));

        private static bool IsComplete(OSSDetailedDataDTO record)
            => !string.IsNullOrEmpty(record.rodzajDostawy) && !string.IsNullOrEmpty(record.krajWysylki) && !string.IsNullOrEmpty(record.krajDostawy);

        /// <summary>
        /// Kopia zapisu jako dokument (poziom 2) z kursem i kwotami w EUR; bez dodatniego kursu kwoty w EUR są puste
        /// </summary>
        private static OSSDetailedDataDTO Converted(OSSDetailedDataDTO record, Dictionary<string, double> currencies)
        {
            var row = JsonConvert.DeserializeObject<OSSDetailedDataDTO>(JsonConvert.SerializeObject(record));
            row.tier = 2;
            row.kursEUR = row.waluta == "EUR" ? 1d : currencies.TryGetValue(row.waluta ?? string.Empty, out double rate) ? rate : 0d;
            row.nettoEUR = row.kursEUR > 0 ? Math.Round(row.nettoWAL.GetValueOrDefault() / (decimal)row.kursEUR, 2) : (decimal?)null;
            row.vatEUR = row.kursEUR > 0 ? Math.Round(row.vatWAL.GetValueOrDefault() / (decimal)row.kursEUR, 2) : (decimal?)null;
            return row;
        }

        /// <summary>
        /// Wiersze sekcji: poziom 0 wg kraju dostawy, kraju wysyłki, rodzaju dostawy i stawki (korekty: wg okresu korekty
        /// i kraju dostawy), poziom 1 wg waluty (korekty: także kraju wysyłki, rodzaju dostawy i stawki), poziom 2 dokumenty
        /// </summary>
        private static IEnumerable<OSSDetailedDataDTO> Section(byte section, IEnumerable<OSSDetailedDataDTO> rows)
        {
            Func<OSSDetailedDataDTO, string> groupKey = r => $"{r.krajDostawy}|{r.krajWysylki}|{r.rodzajDostawy}|{r.rodzajStawki}|{r.stawka}";
            Func<OSSDetailedDataDTO, string> tier0Key = section == 50 ? r => $"{r.korektaRok}|{r.korektaKwartal}|{r.krajDostawy}" : groupKey;
            Func<OSSDetailedDataDTO, string> tier1Key = section == 50 ? r => groupKey(r) + "|" + r.waluta : r => r.waluta;
            foreach (var tier0 in rows.GroupBy(tier0Key).OrderBy(g => g.Key))
            {
                yield return Sum(section, 0, tier0);
                foreach (var tier1 in tier0.GroupBy(tier1Key).OrderBy(g => g.Key))
                {
                    yield return Sum(section, 1, tier1);
                    foreach (OSSDetailedDataDTO document in tier1.OrderBy(d => d.dataDokumentu).ThenBy(d => d.numerDokumentu))
                    {
                        document.section = section;
                        yield return document;
                    }
                }
            }
        }

        private static OSSDetailedDataDTO Sum(byte section, byte tier, IEnumerable<OSSDetailedDataDTO> rows)
        {
            OSSDetailedDataDTO first = rows.First();
            return new OSSDetailedDataDTO
            {
                section = section,
                tier = tier,
                korektaRok = first.korektaRok,
                korektaKwartal = first.korektaKwartal,
                krajDostawy = first.krajDostawy,
                krajWysylki = first.krajWysylki,
                rodzajDostawy = first.rodzajDostawy,
                rodzajStawki = first.rodzajStawki,
                stawka = first.stawka,
                waluta = tier == 1 ? first.waluta : null,
                kursEUR = tier == 1 ? first.kursEUR : null,
                nettoWAL = tier == 1 ? rows.Sum(r => r.nettoWAL) : null,
                vatWAL = tier == 1 ? rows.Sum(r => r.vatWAL) : null,
                nettoEUR = rows.Sum(r => r.nettoEUR),
                vatEUR = rows.Sum(r => r.vatEUR)
            };
        }

        private static OSSDetailedDataDTO Total(byte section, IEnumerable<OSSDetailedDataDTO> rows, string country = null)
            => new OSSDetailedDataDTO { section = section, krajDostawy = country, vatEUR = rows.Sum(r => r.vatEUR) };
    }
}
