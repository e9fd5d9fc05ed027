/*
 * Drives a dialog where the user picks a year and a zero-based quarter, reviews or edits
 * per-currency exchange rates, and then starts an OSS data calculation. Changing the year or
 * quarter reloads the rates from the data service and the rates repository, and CanApply is
 * re-evaluated after each such change. Apply writes back edited rates and a changed buffer
 * setting, asks for confirmation when incomplete data exists, calculates OSSDetailedData and
 * closes the dialog through CloseDialogAction. When SetOssProcedureContext is called first, the
 * result is only stored for the caller instead of being shown in the viewer.
 */
namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    using Sage.PL.Common.Wpf.ViewModel;
    using Sage.PL.FK.Api.Interfaces;
    using DevExpress.Mvvm.Native;
    using Sage.PL.Common.Interfaces;
    using Sage.PL.FK.Api.BusinessLayer.Entities;
    using Sage.PL.FK.Api.Interfaces.Repositories;
    using Sage.PL.FK.Api.Interfaces.Services;
    using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Prism.Commands;
    using Prism.Events;

    public class OssProcedureViewModel : ViewModelBase
    {
        private readonly IOSSProcedureDataService ossProcedureDataService;
        private readonly IDateProvider DateProvider;
        private readonly IOssProcedureUIService OssProcedureDataUIService;
        private readonly IECBCurrencyRatesRepository ECBCurrencyRatesRepository;
        private readonly IShowMessage ShowMessage;
        /// <summary>
        /// Snapshot of the persisted buffer setting taken in the constructor; Apply compares the
        /// current choice against it and saves only when they differ.
        /// </summary>
        private readonly bool IsIncludeDataInBufferIniSetting;
        private bool showWaitIndicator;
        private int selectedYear;
        private readonly IEventAggregator _eventAggregator;
        private BackgroundWorker _worker;
        /// <summary>
        /// Set when the user edits a rate and cleared on every reload, so Apply writes rates to the
        /// repository only after manual edits.
        /// </summary>
        private bool IsCurrenciesChanged = false;

        /// <summary>
        /// The text is rebuilt on each read, so documentKind must be changed before PropertyChanged
        /// for Info is raised.
        /// </summary>
        public string Info => $"{documentKind} uwzględnia wyłącznie zapisy, w których" + Environment.NewLine
            + "znajdują się kompletne dane dla procedury OSS" + Environment.NewLine
            + "tj. Rodzaj dostawy, Kraj wysyłki, Kraj dostawy.";

        private string documentKind = "Raport";

        public string ApplyCaption
        {
            get => applyCaption;
            set
            {
                if (applyCaption != value)
                {
                    applyCaption = value;
                    OnPropertyChanged(nameof(ApplyCaption));
                }
            }
        }

        private string applyCaption = $"Zastosuj";

        /// <summary>
        /// Dostępne w wyborze lata
        /// </summary>
        public ObservableCollection<int> Years { get; set; }

        /// <summary>
        /// Słownik aktualnych/wybranych kursów walut
        /// </summary>
        public Dictionary<string, double> Currencies { get; set; } = new Dictionary<string, double>();

        /// <summary>
        /// Wybrany aktualnie rok
        /// </summary>
        public int SelectedYear
        {
            get
            {
                return selectedYear;
            }
            set
            {
                if (selectedYear != value)
                {
                    selectedYear = value;
                    OnPropertyChanged(nameof(SelectedYear));
                    // Loading happens before CanApply is raised so the check sees the new rates;
                    // while the quarter is still -1 the load returns without doing anything.
                    this.LoadCurrencies();
                    OnPropertyChanged(nameof(CanApply));
                }
            }
        }

        /// <summary>
        /// Wybrany aktualnie kwartał
        /// </summary>
        public int SelectedQuarter
        {
            get => selectedQuarter;
            set
            {
                if (selectedQuarter != value)
                {
                    selectedQuarter = value;
                    OnPropertyChanged(nameof(SelectedQuarter));
                    this.LoadCurrencies();
                    OnPropertyChanged(nameof(CanApply));
                }
            }
        }

        /// <summary>
        /// Starts at -1 so nothing is loaded and CanApply stays false until a quarter is chosen.
        /// </summary>
        private int selectedQuarter = -1;

        /// <summary>
        /// Czy uwzględniać w obliczeniach dane z bufora?
        /// </summary>
        public bool IsIncludeDataInBuffer
        {
            get => isIncludeDataInBuffer;
            set
            {
                if (isIncludeDataInBuffer != value)
                {
                    isIncludeDataInBuffer = value;
                    OnPropertyChanged(nameof(IsIncludeDataInBuffer));
                }
            }
        }

        /// <summary>
        /// Komenda potwierdzenia wyboru
        /// </summary>
        public ICommand ApplyCommand { get; set; }

        /// <summary>
        /// Określa, czy potwierdzenie/zatwierdzenie jest możliwe
        /// </summary>
        public bool CanApply
        {
            get
            {
                // Any rate of zero or below blocks applying, which includes currencies for which
                // no rate was found. An empty dictionary passes, so with quarter 2 selected and no
                // currencies the result is true.
                return !Currencies.Any(c => c.Value <= 0) && SelectedQuarter >= 0 && SelectedQuarter <= 3;
            }
        }

        private bool isIncludeDataInBuffer = true;

        /// <summary>
        /// Czy program powinien pokazywać wskaźnik oczekiwania?
        /// </summary>
        public bool ShowWaitIndicator
        {
            get
            {
                return showWaitIndicator;
            }
            set
            {
                if (showWaitIndicator != value)
                {
                    showWaitIndicator = value;
                    OnPropertyChanged(nameof(ShowWaitIndicator));
                }
            }
        }

        public IEnumerable<OSSDetailedDataDTO> OSSDetailedData { get; private set; }

        /// <summary>
        /// Must be assigned by the owner of the dialog: both a confirmed Apply and the worker's
        /// completion invoke it without a null check.
        /// </summary>
        public Action CloseDialogAction { get; set; }

        public OssProcedureViewModel(IEventAggregator eventAggregator, IOSSProcedureDataService ossProcedureDataService,
            IDateProvider dateProvider, IOssProcedureUIService ossProcedureDataUIService, IECBCurrencyRatesRepository ecbCurrencyRatesRepository, IShowMessage showMessage)
        {
            this.DateProvider = dateProvider;
            this.ossProcedureDataService = ossProcedureDataService;
            this.OssProcedureDataUIService = ossProcedureDataUIService;
            this.ECBCurrencyRatesRepository = ecbCurrencyRatesRepository;
            this.ShowMessage = showMessage;
            this._eventAggregator = eventAggregator;
            this._worker = new BackgroundWorker();
            this._worker.WorkerReportsProgress = true;
            this._worker.WorkerSupportsCancellation = true;
            this._worker.DoWork += (sender, e) =>
            {
            };
            this._worker.RunWorkerCompleted += (sender, e) =>
            {
                // Closes the dialog when the worker finishes.
                this.CloseDialogAction();
            };

            int year;
            this.Years = new ObservableCollection<int>(this.ossProcedureDataService.GetAllYears());
            // Uses the year from the date provider only if it parses and exists in Years;
            // otherwise the current calendar year is used even if it is not in the list. Because
            // the setter runs, LoadCurrencies is called but returns early since the quarter is
            // still -1.
            this.SelectedYear = (Int32.TryParse(DateProvider.GetCurrentYear(), out year) && this.Years.Any(y => y.Equals(year))) ? year : DateTime.Now.Year;

            // Writes the backing field and the snapshot together, so the snapshot matches the
            // starting value and Apply does not save an unchanged setting.
            isIncludeDataInBuffer = IsIncludeDataInBufferIniSetting = this.ossProcedureDataService.GetProcedureOSSIncludeDataFromBuffer();
            OnPropertyChanged(nameof(IsIncludeDataInBuffer));

            this.ApplyCommand = new DelegateCommand(this.Apply);
            OnPropertyChanged(nameof(Info));
        }

        /// <summary>
        /// Przyjmuje aktualizacje walut z widoku
        /// </summary>
        /// <param name="key">Waluta</param>
        /// <param name="value">Kurs</param>
        public void CurrencyElementChange(string key, double value)
        {
            // The key must already be in Currencies, since the indexer is read before the new
            // value is stored; writing an equal value changes nothing and leaves the change flag
            // alone.
            if (Currencies[key] != value)
            {
                Currencies[key] = value;
                OnPropertyChanged(nameof(CanApply));
                this.IsCurrenciesChanged = true;
            }
        }

        /// <summary>
        /// Ustawia w ViewModelu wybraną walute, rok, okres i kurs.
        /// </summary>
        /// <param name="year">Wybrany rok</param>
        /// <param name="period">Wybrany kwartał</param>
        /// <param name="guid">Guid piki, która jest wyliczana używana na rzecz analizy OSS</param>
        /// <param name="currencies">Słownik z ewentualnymi kursami walut</param>
        /// <param name="isDeclaration">Czy kontekst dotyczy deklaracji zamiast raportu</param>
        public void SetOssProcedureContext(short year, short period, Guid guid, Dictionary<string, double> currencies = null, bool isDeclaration = false)
        {
            // Keeps the buffer choice that is currently set, for example the one read from the
            // stored setting in the constructor.
            SetOssProcedureContext(year, period, isIncludeDataInBuffer, guid, currencies, isDeclaration);
        }

        /// <summary>
        /// Ustawia w ViewModelu wybraną walute, rok, okres i kurs.
        /// </summary>
        /// <param name="year">Wybrany rok</param>
        /// <param name="period">Wybrany kwartał</param>
        /// <param name="takeBuffer">Czy brać do obliczeń dane z bufora - pole widoczne tylko dla uprawnionych</param>
        /// <param name="guid">Guid piki, która jest wyliczana używana na rzecz analizy OSS</param>
        /// <param name="currencies">Słownik z ewentualnymi kursami walut</param>
        /// <param name="isDeclaration">Czy kontekst dotyczy deklaracji zamiast raportu</param>
        public void SetOssProcedureContext(short year, short period, bool takeBuffer, Guid guid, Dictionary<string, double> currencies = null, bool isDeclaration = false)
        {
            // The fields are written directly so the setters do not load rates; rates are then
            // either taken from the argument or loaded once below. The caller's period is
            // one-based, so period 2 becomes SelectedQuarter 1.
            this.selectedYear = year; // nie relaoud curencies
            this.selectedQuarter = period - 1; // nie relaoud curencies
            this.IsIncludeDataInBuffer = takeBuffer;
            this.guid = guid;
            // From here on Apply only stores OSSDetailedData and closes, and does not open the
            // viewer.
            showOssProcedureDataViewer = false;
            if (currencies == null)
            {
                this.LoadCurrencies();
            }
            else
            {
                // The caller's dictionary is used by reference, so later edits through
                // CurrencyElementChange change the caller's instance.
                this.Currencies = currencies;
            }
            ApplyCaption = "Oblicz";
            if (isDeclaration)
            {
                documentKind = "Deklaracja";
            }
            // The notifications are raised by hand because the direct field writes above skipped
            // the setters.
            OnPropertyChanged(nameof(this.Info));
            OnPropertyChanged(nameof(this.Currencies));
            OnPropertyChanged(nameof(SelectedQuarter));
            OnPropertyChanged(nameof(SelectedYear));
            OnPropertyChanged(nameof(CanApply));
        }

        private Guid guid = Guid.Empty;
        private bool showOssProcedureDataViewer = true;

        /// <summary>
        /// Ładuje kursy kwartalny danej waluty
        /// </summary>
        private void LoadCurrencies()
        {
            // Skips loading for a quarter outside 0 to 3 or a year below 1; services take a
            // one-based quarter, so SelectedQuarter 0 is passed as 1.
            if ((this.SelectedQuarter < 0 || this.SelectedQuarter > 3)
                || this.SelectedYear < DateTime.MinValue.Year)
            {
                return;
            }
            this.IsCurrenciesChanged = false;
            var uniqueCurrencies = this.ossProcedureDataService.GetCurrenciesInQuarterlyPeriod(this.SelectedQuarter + 1, this.SelectedYear);
            var ebcCurrencyRates = this.ECBCurrencyRatesRepository.ReadExchangeRates(this.SelectedQuarter + 1, this.SelectedYear, uniqueCurrencies).ToList();

            // A new dictionary is created instead of clearing the old one, so a dictionary handed
            // in through SetOssProcedureContext is left untouched by a reload.
            Currencies = new Dictionary<string, double>();
            uniqueCurrencies.ForEach(curr =>
                                     {
                                         var ecb = ebcCurrencyRates.FirstOrDefault(c => c.Currency.Equals(curr));
                                         // A currency found in the data but without a repository
                                         // rate gets 0, which keeps CanApply false until the user
                                         // enters a rate.
                                         this.Currencies.Add(curr, ecb?.Rate ?? 0d);
                                     });
            // Every repository rate is then written by key, which also adds currencies that were
            // returned by the repository but not listed by the data service.
            ebcCurrencyRates.ForEach(c => this.Currencies[c.Currency] = c.Rate);
            OnPropertyChanged(nameof(this.Currencies));
        }

        private void Apply()
        {
            // Same range guard as LoadCurrencies, so the command does nothing for an invalid
            // period even if it is executed while CanApply is false.
            if ((this.SelectedQuarter < 0 || this.SelectedQuarter > 3)
                || this.SelectedYear < DateTime.MinValue.Year)
            {
                return;
            }

            this.ShowWaitIndicator = true;
            try
            {
                if (this.IsCurrenciesChanged)
                {
                    // Saves the edited rates for the one-based quarter and the year before the
                    // calculation uses them.
                    this.ECBCurrencyRatesRepository.UpdateExchangeRates(this.SelectedQuarter + 1, this.SelectedYear, this.Currencies);
                }
                if (!this.IsIncludeDataInBufferIniSetting.Equals(this.IsIncludeDataInBuffer))
                {
                    ossProcedureDataService.SaveProcedureOSSIncludeDataFromBufferSetting(this.IsIncludeDataInBuffer);
                }
                // The buffer choice is passed as a byte, 1 or 0. The warning is shown only when
                // incomplete records exist; otherwise the answer is taken as Yes.
                var selectedYesOrNo = this.ossProcedureDataService.ExistsIncompleteOssProcedureData((byte)(this.IsIncludeDataInBuffer ? 1 : 0), this.SelectedQuarter + 1, this.SelectedYear)
                    ? this.ShowMessage.ShowMessage("W wybranym okresie znajdują się niekompletne dane dla procedury OSS. W dokumentach z OSS brakuje: Rodzaju dostawy, Kraju wysyłki lub Kraju dostawy. Raport pominie niekompletne zapisy. Czy kontynuować generowanie raportu?", "Procedura OSS", PossibleResults.YesNo, MessageType.Warning, MessageResult.OK, null)
                    : MessageResult.Yes;

                // Answering No leaves the dialog open with nothing calculated.
                if (selectedYesOrNo.Equals(MessageResult.Yes))
                {
                    OSSDetailedData = this.ossProcedureDataService.CalculateOSSDetailedData((byte)(this.IsIncludeDataInBuffer ? 1 : 0), this.SelectedQuarter + 1, this.SelectedYear, this.Currencies, this.guid);
                    if (this.showOssProcedureDataViewer)
                    {
                        // The viewer receives the zero-based quarter as stored in SelectedQuarter,
                        // not the one-based value passed to the services.
                        OssProcedureDataUIService.ShowOSSDataProcedureViewer(this.OSSDetailedData, (short)this.SelectedQuarter, (short)this.selectedYear);
                    }

                    CloseDialogAction();
                }
            }
            finally
            {
                // Runs even if a service call throws, so the wait indicator is always cleared.
                this.ShowWaitIndicator = false;
            }
        }
        /// <summary>
        /// Reflects only the background worker, not whether Apply is currently running.
        /// </summary>
        public bool IsProcessing => this._worker.IsBusy;
    }
}
