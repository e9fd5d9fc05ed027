/*
 * Holds the period, document-type and buffer texts shown above a documents-without-settlement card
 * index. The owner refreshes them by calling SetParametersToTopMenu. The parameters command only
 * raises OpenParametersRequested, which the owner handles.
 */
using Prism.Commands;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using System;
using System.Linq;
using System.Windows.Input;
using Sage.PL.App.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins
{
    public class DocumentsWithoutSettlementCardIndexTopPluginViewModel : ViewModelBase, ICardIndexPlugin<DocumentsWithoutSettlementCardIndexDTO>
    {
        private string _actualDocumentsTypeText;
        private string _actualPeriodText;
        private bool _showWithBuffer;

        public event EventHandler OpenParametersRequested;

        public DocumentsWithoutSettlementCardIndexTopPluginViewModel()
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

        public bool ShowWithBuffer
        {
            get
            {
                return _showWithBuffer;
            }
            set
            {
                // Notifies on every set, even when the value is unchanged.
                _showWithBuffer = value;
                OnPropertyChanged(nameof(ShowWithBuffer));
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
        /// Empty inputs leave the earlier texts in place rather than clearing them: an empty
        /// selection keeps the old document-type text, and the period is written only when both
        /// ends are given. ShowWithBuffer is always overwritten.
        /// </summary>
        public void SetParametersToTopMenu(string periodFrom, string periodTo, string documentTypesSelectionText, bool withBuffer)
        {
            if (!string.IsNullOrEmpty(documentTypesSelectionText))
            {
                var TextCollection = documentTypesSelectionText.Split(',');
                // More than three items are cut to the first three plus an ellipsis: A,B,C,D
                // becomes A,B,C, .... The items are rejoined with plain commas, not the semicolons
                // the accounts-correspondence plugin uses.
                if (TextCollection.Length > 3)
                {
                    ActualDocumentsTypeText = string.Join(",", TextCollection.Take(3)) + ", ...";
                }
                else
                {
                    ActualDocumentsTypeText = documentTypesSelectionText;
                }
            }

            if (!string.IsNullOrEmpty(periodFrom) && !string.IsNullOrEmpty(periodTo))
            {
                // The period strings are shown exactly as given; they are not parsed.
                ActualPeriodText = "od " + periodFrom + " do " + periodTo;
            }

            ShowWithBuffer = withBuffer;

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
