/*
 * Hosts a tabbed dialog for choosing the KR1, KR2 and PD account markers and turns the view
 * model's events into dialog actions. The constructor subscribes to four view model events:
 * cancellation closes with a false result, selection closes with true, errors show a message, and
 * a marker warning either switches to the tab that still needs a marker or closes the dialog.
 * Pressing Enter in the grid or double-clicking a row commits through SelectMarkerExecuted.
 * CanClose offers to commit pending choices before the window closes, and disposal passes through
 * to the view model once.
 */
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for AccountJpkMarkersView.xaml
    /// </summary>
    public partial class AccountJpkMarkersView : IDisposable, IAskBeforeClose
    {
        public AccountJpkMarkersViewModel ViewModel { get; set; }

        private readonly ILayoutSettingsService layoutSettingsService;
        private readonly IShowMessage _showMessage;
        /// <summary>
        /// Guards Dispose so the view model is disposed at most once.
        /// </summary>
        private bool disposedValue;

        public AccountJpkMarkersView(AccountJpkMarkersViewModel viewModel,
                                     ILayoutSettingsService layoutSettingsService,
                                     IShowMessage showMessage)
        {
            InitializeComponent();
            DataContext = viewModel;
            this.layoutSettingsService = layoutSettingsService;
            _showMessage = showMessage;
            ViewModel = viewModel;
            ViewModel.SelectionCancelled += OnSelectionCancelled;
            ViewModel.MarkerSelected += OnMarkerSelected;
            ViewModel.ErrorOccurred += OnErrorOccured;
            ViewModel.WarningChoosenMarker += OnWarningChoosenMarker;
            // Row preselection waits for the Loaded event; see OnLoaded.
            Loaded += OnLoaded;
        }

        private void OnErrorOccured(object sender, MessageEventArgs e)
        {
            _showMessage.ShowError(e.Message, this);
        }

        private void OnWarningChoosenMarker(object sender, MessageEventArgs e)
        {
            var knrVat1 = String.IsNullOrEmpty(ViewModel.SelectedKRMarker1);  // Czy nie wybrano jeszcze znacznika KR1
            var markerType = knrVat1 ? "Znacznik1" : "Znacznik2";   // Jaki znacznik (KR1,KR2) pozostaje do nadania

            // The event message is joined directly to the question, so any separating space or
            // punctuation has to come from the view model's text.
            string message = e.Message + "Czy chcesz nadać " + markerType + "?";
            if (_showMessage.ShowQuestion(message, "Lorvomex Finanse i Księgowość", this) == MessageResult.Yes)
            {
                if (tabControl != null)
                {
                    // If KR1 is still empty, the KR1 tab is shown, otherwise the KR2 tab; the
                    // dialog stays open for the user to choose.
                    tabControl.SelectedItem = knrVat1 ? ZnacznikKR1 : ZnacznikKR2;
                }
            }
            else
            {
                // Zamykamy okno, w którym jesteśmy (Kolejne przypisywanie bez wyboru zatwierdzenia nie ma sensu)
                ViewHelper.CloseView(this, dialogResult: true);
            }
        }

        /// <summary>
        /// Metoda wykonywana po załadowaniu okna.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(tabControl);
            KR1.SelectedRow = ViewModel.InitialAccountMarkerKR1;
            KR2.SelectedRow = ViewModel.InitialAccountMarkerKR2;
            PD.SelectedRow = ViewModel.InitialAccountMarkerPD;

            // Unsubscribing makes the preselection run once. WPF raises Loaded again when an
            // element is reattached to the visual tree, which would otherwise overwrite the user's
            // row choices.
            this.Loaded -= OnLoaded;
        }

        public void OnSelectionCancelled(object sender, EventArgs e)
        {
            ViewHelper.CloseView(this, dialogResult: false);
        }

        public void OnMarkerSelected(object sender, EventArgs e)
        {
            ViewHelper.CloseView(this, dialogResult: true);
        }

        public bool CanClose()
        {
            // Any non-null marker counts as a pending change, so the user is asked Yes, No or
            // Cancel before the window closes.
            if (ViewModel.SelectedKRMarker1 is not null || ViewModel.SelectedKRMarker2 is not null || ViewModel.SelectedPDMarker is not null)
            {
                MessageResult result = _showMessage.ShowMessage("Czy zapisać zmiany?", "Pytanie", PossibleResults.YesNoCancel,
                    MessageType.Question, MessageResult.OK, null);

                if (result == MessageResult.Yes)
                {
                    // Yes commits the selection and then allows the close.
                    ViewModel.SelectMarkerExecuted();
                    return true;
                }
                else if (result == MessageResult.No)
                {
                    return true;
                }
                else if (result == MessageResult.Cancel)
                {
                    // Only Cancel keeps the window open.
                    return false;
                }
            }
            else
            {
                return true;
            }
            // Any other result from the message box also allows the close.
            return true;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    ViewModel.Dispose();
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {

            // There is no finalizer, so only this explicit call disposes the view model.
            Dispose(disposing: true);
        }

        private void AccountJpkMarkersGrid_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e?.Key == Key.Return)
            {
                // Enter commits only when the select button is enabled, so the keyboard path
                // follows the button's availability.
                if (SelectButton.IsEnabled)
                {
                    ViewModel.SelectMarkerExecuted();
                }
            }
        }

        private void AccountJpkMarkersGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a row commits the current selection directly.
            ViewModel.SelectMarkerExecuted();
        }
    }
}
