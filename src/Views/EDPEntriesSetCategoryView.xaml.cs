/*
 * Dialog that assigns a category to EDP entries. It is bound to its view model, which validates
 * the chosen category and saves the entries. Save shows a specific error for each failed
 * validation result, and it asks for confirmation when the target is a calculated field. The view
 * then closes whatever the outcome. Ctrl+S and Escape map to Save and Cancel. Tree clicks expand
 * parent nodes, and only leaf categories are remembered as the last one used.
 */
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.Enums;
using System.Threading.Tasks;
using DevExpress.Xpf.Grid;
using Sage.PL.Common.Business.Interfaces;
using DevExpress.Data.Filtering;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for EDPEntriesSetCategoryView.xaml
    /// </summary>
    public partial class EDPEntriesSetCategoryView : UserControl
    {
        /// <summary>
        /// The view model.
        /// </summary>
        public EDPEntriesSetCategoryViewModel ViewModel;
        private readonly IShowMessage showMessageService;
        private readonly TaskScheduler uiTaskScheduler;

        /// <summary>
        /// Initializes a new instance of the <see cref="EDPEntriesSetCategoryView"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public EDPEntriesSetCategoryView(EDPEntriesSetCategoryViewModel viewModel, IShowMessage showMessageService)
        {
            ViewModel = viewModel;
            this.showMessageService = showMessageService;
            InitializeComponent();
            // The view model becomes the binding source only after InitializeComponent has built
            // the XAML tree.
            DataContext = ViewModel;

            // Captured in the constructor, so it refers to the synchronization context of the
            // thread that creates the view.
            this.uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.CloseView(true);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The remaining validation results, including Correct, have no case below and show no
            // message.
            var validationResult = ViewModel.ValidateAndSaveEDPEntries();
            // Starts as Cancel so that only an explicit Yes to the calculated-field warning lets a
            // non-Correct result through. Every other result shows an error and saves nothing.
            MessageResult messageResult = MessageResult.Cancel;

            switch (validationResult)
            {
                case EDPDeclarationValidationResult.IncorrectCategory:
                    showMessageService.ShowError("Należy wskazać konkretną kategorię.", "Ustawienie kategorii");
                    break;
                case EDPDeclarationValidationResult.NoViewFieldInSelectedDeclaration:
                    showMessageService.ShowError("Brak pola 0 w wybranej deklaracji.", "Ustawienie kategorii");
                    break;
                case EDPDeclarationValidationResult.NoDeclaration:
                    showMessageService.ShowError("Nie znaleziono prawidłowego wzoru deklaracji dla podanego okresu.", "Ustawienie kategorii");
                    break;
                case EDPDeclarationValidationResult.ForbiddenField:
                    showMessageService.ShowError("Do tego pola nie można dodać wpisów EDP.", "Ustawienie kategorii");
                    break;
                case EDPDeclarationValidationResult.CalculatedField:
                    string message = "Wskazane pole jest wyliczane automatycznie z innych pól deklaracji.\nPrzypisanie wpisu EDP dla tego pola spowodowałoby rozbieżność między kwotą wyliczoną a kwotą wynikającą z formuły.\nZalecane jest w takiej sytuacji przypisanie wpisu EDP do jednego z pól użytego w formule. \nCzy chcesz kontynuować?";
                    // Yes is the default button, and only a Yes answer lets the save go ahead.
                    messageResult = showMessageService.ShowMessage(message, "Ustawienie kategorii", PossibleResults.YesNo, MessageType.Warning, MessageResult.Yes);
                    break;
            }

            if (validationResult == EDPDeclarationValidationResult.Correct || messageResult == MessageResult.Yes)
            {
                // The entries are saved first, and then the LastUsedCategory chosen in the combo
                // is stored as a setting.
                ViewModel.SaveEDPEntriesFromAccountingRecords();
                ViewModel.SaveLastUsedCategorySettings(ViewModel.LastUsedCategory);
            }

            // The dialog closes after an error as well as after a save. Any exception from closing
            // is caught and ignored.
            try
            {
                this.CloseView(true);
            }
            catch
            { }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.S)
            {
                // Focus is moved away from the editor so that it loses focus before saving, which
                // pushes its pending value into bindings that update on lost focus. Buttons are
                // skipped because they hold no value.
                if (!(e.OriginalSource is Button))
                {
                    if (e.OriginalSource is UIElement element && element.Focus())
                    {
                        element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                }
                Save_Click(this, new RoutedEventArgs());
                e.Handled = true;
            }

            else if (e.Key == Key.Escape)
            {
                Cancel_Click(this, new RoutedEventArgs());
                e.Handled = true;
            }
            else
                base.OnPreviewKeyDown(e);
        }

        private void CategoryTreeListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var view = (TreeListView)sender;

            var hitInfo = view.CalcHitInfo(e.OriginalSource as DependencyObject);
            // Clicks outside a row cell are ignored. For a parent node, the click toggles its
            // expansion and is marked handled.
            if (hitInfo.InRowCell)
            {
                var node = view.GetNodeByRowHandle(hitInfo.RowHandle);
                if (node.HasChildren)
                {
                    node.IsExpanded = !node.IsExpanded;
                    e.Handled = true;
                }
            }
        }

        private void CategoryCombo_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            var selection = (Api.BusinessLayer.Entities.HierarchicalDataDTO)e.NewItem;

            // The choice is recorded only for a positive id that no category names as its parent,
            // that is, a leaf. Choosing a parent node or an id of 0 or less keeps the previous
            // LastUsedCategory.
            if (selection.ID > 0 && !ViewModel.SourceCategoryHierarhically.Any(x => x.ParentID == selection.ID))
            {
                ViewModel.LastUsedCategory = selection.ID;
            }
        }
    }
}
