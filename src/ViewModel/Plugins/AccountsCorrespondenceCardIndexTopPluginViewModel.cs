/*
 * Holds the parameter summary texts shown above an accounts-correspondence card index and reports
 * user actions back to its owner through two .NET events rather than signals. The owner pushes new
 * parameters in through SetParametresToTopMenu. That method keeps the raw values in the
 * private-set properties and shortened versions in the notifying *Text properties that bindings
 * display. The parameters command only raises OpenParametersRequested; opening a dialog is left to
 * whoever handles that event.
 */
using Prism.Commands;
using System;
using System.Windows.Input;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.App.Interfaces.Lists;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    public class AccountsCorrespondenceCardIndexTopPluginViewModel : ViewModelBase, ICardIndexPlugin<AccountsCorrespondenceCardIndexDTO>
    {
        private string _actualDocumentsTypeText;
        private string _actualPeriodText;
        private bool _showDocumentsWithDifference;
        private string _fromAccountsText;
        private string _toAccountsText;

        public event EventHandler OpenParametersRequested;

        public event EventHandler<bool> ShowDocumentsWithDifferenceChanged;

        public AccountsCorrespondenceCardIndexTopPluginViewModel()
        {
            OpenParametersDialogCommand = new DelegateCommand(OpenParametersDialog);
        }

        public ICommand OpenParametersDialogCommand { get; set; }

        public string ActualDocumentsTypeText
        {
            get
            {
                return _actualDocumentsTypeText;
            }
            set
            {
                _actualDocumentsTypeText = value;
                OnPropertyChanged(nameof(ActualDocumentsTypeText));
            }
        }

        public string ActualPeriodText
        {
            get
            {
                return _actualPeriodText;
            }
            set
            {
                _actualPeriodText = value;
                OnPropertyChanged(nameof(ActualPeriodText));
            }
        }

        public bool ShowDocumentsWithDifference
        {
            get
            {
                return _showDocumentsWithDifference;
            }
            set
            {
                // Every set raises the property notification and then
                // ShowDocumentsWithDifferenceChanged with the new value, even when the value has
                // not changed.
                _showDocumentsWithDifference = value;
                OnPropertyChanged(nameof(ShowDocumentsWithDifference));
                OnShowDocumentsWithDifferenceChanged(value);
            }
        }

        public string FromAccountsText
        {
            get
            {
                return _fromAccountsText;
            }
            set
            {
                _fromAccountsText = value;
                OnPropertyChanged(nameof(FromAccountsText));
            }
        }

        public string ToAccountsText
        {
            get
            {
                return _toAccountsText;
            }
            set
            {
                _toAccountsText = value;
                OnPropertyChanged(nameof(ToAccountsText));
            }
        }

        public Guid Guid { get; } = Guid.NewGuid();

        public decimal SortIndex
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string ActiveFilter
        {
            get
            {
                return activeFilter;
            }
            set
            {
                // Equal values return early. The setter raises no change notification in either
                // case.
                if (activeFilter == value)
                {
                    return;
                }
                activeFilter = value;
            }
        }

        public string DragDropTag { get; set; }

		public PluginPlacement Placement
		{
			get
			{
				return PluginPlacement.Top;
			}
		}

        ICardIndexGrid selectionViewModel;
		public ICardIndexGrid SelectionViewModel
        {
			get
			{
				return selectionViewModel;
			}
			set
			{
				selectionViewModel = value;
			}
		}

        private string activeFilter;

        /// <summary>
        /// The raw selection texts and parsed dates from the last SetParametresToTopMenu call, kept
        /// unshortened for the owner to read back.
        /// </summary>
        public string DocumentTypesSelectionText { get; private set; }

        public DateTime PeriodFrom { get; private set; }

        public DateTime PeriodTo { get; private set; }

        public string FromAccountsCheckedText { get; private set; }
        public string ToAccountsCheckedText { get; private set; }

        /// <summary>
        /// Both period strings must parse with DateTime.Parse. Otherwise the call throws after
        /// ActualDocumentsTypeText has been updated but before the remaining properties are set.
        /// </summary>
        public void SetParametresToTopMenu(string periodFrom, string periodTo, string documentTypesSelectionText, string fromAccountsCheckedText, string toAccountsCheckedText)
        {
            ActualDocumentsTypeText = FormatText(documentTypesSelectionText);
            DocumentTypesSelectionText = documentTypesSelectionText;
            PeriodFrom = DateTime.Parse(periodFrom);
            PeriodTo = DateTime.Parse(periodTo);
            // The displayed period uses the caller's original strings, not the parsed dates, so
            // their format is whatever the caller passed.
            ActualPeriodText = !string.IsNullOrEmpty(periodFrom) && !string.IsNullOrEmpty(periodTo) ? "od " + periodFrom + " do " + periodTo : string.Empty;
            FromAccountsCheckedText = fromAccountsCheckedText;
            FromAccountsText = FormatText(FromAccountsCheckedText);
            ToAccountsCheckedText = toAccountsCheckedText;
            ToAccountsText = FormatText(ToAccountsCheckedText);
        }

        /// <summary>
        /// Shortens a comma-separated list to three items: A,B,C,D becomes A; B; C; [...]. Lists of
        /// three or fewer come back unchanged, commas included. Spaces after commas are kept, so A,
        /// B, C, D gives A;  B;  C; [...].
        /// </summary>
        private string FormatText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            string[] eachSelectedText = text.Split(',');
            if (eachSelectedText.Length > 3)
            {
                return string.Join("; ", eachSelectedText, 0, 3) + "; [...]";
            }
            return text;
        }

        private void OpenParametersDialog()
        {
            OnOpenParametersRequested();
        }

        protected virtual void OnOpenParametersRequested()
        {
            // With no handler attached, the command does nothing.
            OpenParametersRequested?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShowDocumentsWithDifferenceChanged(bool newValue)
        {
            ShowDocumentsWithDifferenceChanged?.Invoke(this, newValue);
        }
        public bool SetDefaultValue()
        {
            throw new NotImplementedException();
        }
        public void SideBarSelected(ICardIndexPlugin other)
        {
            throw new NotImplementedException();
        }
        public void CardIndexFilterChanged() { }

        /// <summary>
        /// Forwards to the base class's SignalManager, so the card index can assign the manager
        /// this view model uses.
        /// </summary>
        EventPubSubManager ICardIndexPlugin.SignalManager
        {
            get
            {
                return base.SignalManager;
            }
            set
            {
                base.SignalManager = value;
            }
        }
    }
}
