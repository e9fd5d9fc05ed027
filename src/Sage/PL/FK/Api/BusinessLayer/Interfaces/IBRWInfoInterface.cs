using System;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.Interfaces
{
    /// <summary>
    /// Silnik sprawozdań finansowych (bilans, rachunek wyników): wybiera układ, liczy pozycje strony na koniec każdego miesiąca roku i przechodzi po nich
    /// </summary>
    public interface IBRWInfoInterface
    {
        /// <summary>
        /// Flagi obliczeń; bit 2: z zapisami z bufora
        /// </summary>
        int Flagi { get; set; }

        /// <summary>
        /// Strona liczona przez <see cref="Oblicz"/>
        /// </summary>
        _BRWStrona Strona { get; set; }

        /// <summary>
        /// Budowa wybranego układu
        /// </summary>
        _BRWTypUkladu TypUkladu { get; }

        /// <summary>
        /// Bieżąca pozycja: opis, symbol, znacznik "w tym" i numery na poziomach
        /// </summary>
        string Opis { get; }

        string Symbol { get; }

        int PozWTym { get; }

        int PozABC { get; }

        int PozIVX { get; }

        int Poz123 { get; }

        int Poz4 { get; }

        int Poz5 { get; }

        /// <summary>
        /// Rozpoczyna pracę z silnikiem
        /// </summary>
        void Initialize();

        /// <summary>
        /// Kończy pracę z silnikiem
        /// </summary>
        void Deinitialize();

        /// <summary>
        /// Wybiera pierwszy układ; <c>false</c> gdy firma nie ma układów
        /// </summary>
        bool PierwszyUklad();

        /// <summary>
        /// Wybiera układ o rodzaju i nazwie
        /// </summary>
        void Ustaw(AccountingArrangementType type, string name);

        /// <summary>
        /// Ustawia rok obrachunkowy, w którym leży data
        /// </summary>
        void SetOkres(DateTime date);

        /// <summary>
        /// Liczy pozycje strony <see cref="Strona"/> na koniec każdego miesiąca roku
        /// </summary>
        void Oblicz();

        /// <summary>
        /// Przechodzi do pierwszej pozycji policzonej strony (strona domyślna: ta, którą policzono); <c>false</c> gdy jej brak
        /// </summary>
        bool Pierwsza(_BRWStrona strona);

        /// <summary>
        /// Przechodzi do następnej pozycji; <c>false</c> gdy jej brak (zostaje na ostatniej) albo przerwano obliczenia
        /// </summary>
        bool Kolejna();

        /// <summary>
        /// Wartość bieżącej pozycji na koniec miesiąca roku o indeksie (od 0)
        /// </summary>
        double Wynik(int month);

        /// <summary>
        /// Przerywa przechodzenie po pozycjach
        /// </summary>
        void StopImmediately();
    }
}
