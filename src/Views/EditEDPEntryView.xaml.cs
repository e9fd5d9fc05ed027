using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Validation;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.Users.Interfaces.Services;
using System.Linq;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for EditEDPEntryView.xaml
    /// </summary>
    public partial class EditEDPEntryView
    {
        #region Fields

        /// <summary>
        /// The view's view model.
        /// </summary>
        public EditEDPEntryViewModel ViewModel;

        /// <summary>
        /// Login service
        /// </summary>
        private readonly ILoginService loginService;

        /// <summary>
        /// Permissions manager service
        /// </summary>
        private readonly IPermissionsManager permissionsManager;

        /// <summary>
        /// Message boxes service.
        /// </summary>
        private readonly IShowMessage showMessageService;

        /// <summary>
        /// Task scheduler for the UI thread
        /// </summary>
        private readonly TaskScheduler uiTaskScheduler;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EditEDPEntryView"/> class.
        /// </summary>
        public EditEDPEntryView(EditEDPEntryViewModel viewModel, ILoginService loginService, IPermissionsManager permissionsManager, IShowMessage showMessageService)
        {
            this.ViewModel = viewModel;
            this.ViewModel.ValidationDone += this.OnValidationDone;
            this.ViewModel.EditCancelled += this.OnEditCancelled;
            this.loginService = loginService;
            this.permissionsManager = permissionsManager;
            this.showMessageService = showMessageService;

            InitializeComponent();
            DataContext = ViewModel;

            Loaded += OnLoaded;

            // Save UI thread's task scheduler
            uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            var initialize = CategoryCombo;
        }

        /// <summary>
        /// Forces the focus onto CategoryCombo for a short period of time
        /// </summary>
        private void ForceFocus()
        {
            // For two seconds, every 250 ms, a focus attempt is queued on the UI thread, which is
            // about eight tries in all. This keeps pulling focus back to CategoryCombo while the
            // view settles.
            DateTime start = DateTime.Now;
            Task.Run(() =>
            {
                while (DateTime.Now < start.AddSeconds(2))
                {
                    // The check and the Focus calls touch WPF elements, so they run on the UI
                    // scheduler saved in the constructor and not on this pool thread.
                    Task setFocusOnUiThread = new Task(() =>
                    {
                        // Focus is not taken back while it is already somewhere inside this view,
                        // so a field the user chose keeps it.
                        if (!IsKeyboardFocusWithin)
                        {
                            CategoryCombo.Focus();
                            Keyboard.Focus(CategoryCombo);
                        }
                    });

                    setFocusOnUiThread.Start(uiTaskScheduler);
                    // Blocks only the pool thread started above, never the UI thread.
                    Task.Delay(250).Wait();
                }
            });
        }

        /// <summary>
        /// After view is loaded the CategoryCombo will be focused by ForceFocus() method
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            ForceFocus();
        }

        /// <summary>
        /// When an existing entry's period field gets focus, verifies that the user may modify it;
        /// otherwise shows an error and moves the focus to another field.
        /// </summary>
        private void SourcePeriod_GotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus is routed. The check runs only when focus lands on an element inside the
            // editor, not on the editor itself.
            if (e.OriginalSource == sender)
                return;

            //jeżeli nowy wpis to pomijam blokadę i weryfikację
            //w przeciwnym przypadku sprawdzam czy uytkownik ma prawa
            if ((ViewModel.EntryId != 0) && !permissionsManager.VerifyAccess(loginService.CurrentUser, "{'Symfonia':'DEK_OKR','SymfoniaERP':'DEK_OKR'}"))
            {
                showMessageService.ShowError("Nie masz nadanych praw zezwalających na wykonanie tej operacji. W celu zmiany praw zwróć się do administratora systemu.");

                //jeżeli użytkownik ma uprawnienia kwotowe to skaczemy na pole kwota, w przeciwnym przypadku na datę operacji
                if (!permissionsManager.VerifyAccess(loginService.CurrentUser, "{'Symfonia':'DEK_KWT','SymfoniaERP':'DEK_KWT'}"))
                    deOperationDate.Focus();
                else
                    teAmount.Focus();
            }
        }

        /// <summary>
        /// When an existing entry's amount field gets focus, verifies that the user may modify it;
        /// otherwise shows an error and moves the focus to the operation date.
        /// </summary>
        private void TeAmount_GotFocus(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender)
                return;

            //jeżeli nowy wpis to pomijam blokadę i weryfikację
            //w przeciwnym przypadku sprawdzam czy uytkownik ma prawa
            if ((ViewModel.EntryId != 0) && !permissionsManager.VerifyAccess(loginService.CurrentUser, "{'Symfonia':'DEK_KWT','SymfoniaERP':'DEK_KWT'}"))
            {
                showMessageService.ShowError("Nie masz nadanych praw zezwalających na wykonanie tej operacji. W celu zmiany praw zwróć się do administratora systemu.");
                // deOperationDate has no GotFocus check, so moving focus there cannot repeat this
                // error.
                deOperationDate.Focus();
            }
        }

        /// <summary>
        /// Execute close on view.
        /// </summary>
        public void OnEditCancelled(object sender, EventArgs e)
        {
            ViewHelper.CloseView(this, true);
        }

        /// <summary>
        /// Called when validation of injected entity is done.
        /// </summary>
        public void OnValidationDone(object sender, ValidationResultEventArgs e)
        {
            var validationResult = e.Result;
            // Saving goes ahead unless a branch below cancels it.
            e.Cancelled = false;
            if (validationResult.HasErrors || validationResult.HasWarings)
            {
                // With errors, the dialog gives no save choice. With only warnings, the user may
                // save or cancel.
                var result = validationResult.HasErrors ? this.showMessageService.ShowValidationResultInfo("Błędy i ostrzeżenia", validationResult, "Kontrola poprawności wpisu EDP", string.Empty, "Anuluj" , MessageType.OK, MessageResult.OK) : this.showMessageService.ShowValidationResultInfo("Błędy i ostrzeżenia", validationResult, "Kontrola poprawności wpisu EDP", "Zapisz", "Anuluj" , MessageType.OKCancel , MessageResult.OK) ;
                // Errors always cancel the save. Warnings cancel it only when the user picks
                // Cancel.
                e.Cancelled = validationResult.HasErrors || result == MessageResult.Cancel;
            }
        }

        private void JPK_V7_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space runs the command. Handled is not set, so the key still reaches the editor.
            if (e.Key == Key.Space)
            {
                ViewModel.SetJPK_V7AttributesCommand.Execute(null);
            }
        }

        private void ContractorName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                ViewModel.ChooseContractorCommand.Execute(null);
            }
        }

        private void CategoryCombo_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            var selection = (HierarchicalDataDTO)e.NewItem;
            //zapamiętujemy tylko kategorie o dodatnim id, które nie mają dzieci
            if (selection.ID > 0 && !ViewModel.SourceCategoryHierarhically.Any(x => x.ParentID == selection.ID))
            {
                ViewModel.LastUsedCategory = selection.ID;
            } 
        }
        private void CategoryTreeListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var tl = (TreeListView)sender;
            TreeListViewHitInfo hitInfo = tl.CalcHitInfo(e.OriginalSource as DependencyObject);
            if (hitInfo.InRowCell)
            {
                TreeListNode hitNode = tl.GetNodeByRowHandle(hitInfo.RowHandle);
                // A click on a parent row toggles it open or closed and stops there, so only leaf
                // rows pass the click on.
                if (hitNode.HasChildren)
                {
                    hitNode.IsExpanded = !hitNode.IsExpanded;
                    e.Handled = true;
                }
            }
            else
            {
                // Clicks outside a row cell, such as on headers or empty space, are swallowed.
                e.Handled = true;
            }
        }

        private void CategoryCombo_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // The combo's tooltip is never shown.
            e.Handled = true;
        }
        #endregion
    }
}
