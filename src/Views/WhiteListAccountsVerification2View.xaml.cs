/*
 * Shows verification rows in a grid bound to an injected view model, lets the user pick another
 * contractor bank account, and persists window and grid state under the control's runtime type
 * name. The constructor snapshots the grid's layout as loaded from XAML so a view-model command
 * can put it back later. On Loaded the stored bounds and last used grid layout are restored, and
 * three columns are dropped when the verification parameter's BulkTransferOfSplitPayment flag is
 * false. The view closes when the view model raises its verification-done event. Account choices
 * come from two paths: a card-index form that returns one BankAccount, and a lookup popup filled
 * from the contractor's rows in Source.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Prism.Commands;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    public partial class WhiteListAccountsVerification2View : UserControl, ICustomZoomAreas
    {
        /// <summary>
        /// XML of the grid layout as it stood just after InitializeComponent, before any saved
        /// layout was applied; stays null until SetDafaultLayoutSettings runs.
        /// </summary>
        private string defaultGridViewLayout;
        private readonly ICardIndexFormsNavigator cardIndexFormsNavigator;

        public WhiteListAccountsVerification2ViewModel ViewModel { get; set; }

        public WhiteListAccountsVerification2View(WhiteListAccountsVerification2ViewModel viewModel, ICardIndexFormsNavigator cardIndexFormsNavigator)
        {
            this.InitializeComponent();

            this.DataContext = ViewModel = viewModel;
            this.cardIndexFormsNavigator = cardIndexFormsNavigator;
            this.ViewModel.WhiteListAccountsVerificationDone += OnWhiteListAccountsVerificationDone;
            this.ViewModel.RestoreDefaultLayoutSettingsCmd = new DelegateCommand(this.RestoreDafaultLayoutSettings);
            // The snapshot is taken here, before Loaded restores the last used layout, so it holds
            // the XAML-defined layout.
            this.SetDafaultLayoutSettings();
        }

        private void SaveLayoutSettings()
        {
            GridControlHelper.SaveLayoutSettings(this.GetType().Name, this.GridView, this.ViewModel.SaveDefaultLayoutSettings);
        }

        private void RestoreLayoutSettings()
        {
            GridControlHelper.RestoreLayoutSettings(this.GetType().Name, this.GridView, this.ViewModel.RestoreLastUsedLayoutSettings);
        }

        private void RestoreDafaultLayoutSettings()
        {
            // Without a snapshot there is nothing to restore, and the grid is left as it is.
            if (defaultGridViewLayout == null)
            {
                return;
            }

            // UTF-8 matches how the layout was read back with a default StreamReader.
            using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(defaultGridViewLayout)))
            {
                if (stream != null && stream.Length > 0L)
                {
                    this.GridView.RestoreLayoutFromStream(stream);
                }
            }
        }

        private void SetDafaultLayoutSettings()
        {
            using (Stream me = new MemoryStream())
            {
                this.GridView.SaveLayoutToStream(me);
                // SaveLayoutToStream leaves the position at the end; without rewinding, ReadToEnd
                // would return an empty string.
                me.Seek(0L, SeekOrigin.Begin);
                using (var reader = new StreamReader(me))
                {
                    defaultGridViewLayout = reader.ReadToEnd();
                }
            }
        }

        private void SaveDefaultWindowSizeSettings()
        {
            var win = Window.GetWindow(this);
            var serializer = new XmlSerializer(typeof(WindowSettings));
            var settings = new WindowSettings { Width = win.Width, Height = win.Height, Left = win.Left, Top = win.Top };
            var data = "";

            using (var sw = new StringWriter())
            {
                using (var writer = XmlWriter.Create(sw))
                {
                    serializer.Serialize(writer, settings);
                    data = sw.ToString();
                }
            }

            this.ViewModel.SaveDefaultWindowSizeSettings(data, this.GetType().Name);
        }

        private void RestoreDefaultWindowSizeSettings()
        {
            try
            {
                // Null or empty means no bounds were stored, and the window keeps its current
                // bounds.
                var xmlString = this.ViewModel.RestoreDefaultWindowSizeSettings(this.GetType().Name);

                if (string.IsNullOrEmpty(xmlString))
                    return;

                var serializer = new XmlSerializer(typeof(WindowSettings));
                var reader = new StringReader(xmlString);
                var settings = (WindowSettings)serializer.Deserialize(reader);

                // The extremes start at zero, so the origin always lies inside the computed
                // desktop box, which spans every screen's bounds.
                double minX = 0, maxX = 0, minY = 0, maxY = 0;

                foreach (var screen in System.Windows.Forms.Screen.AllScreens)
                {
                    var area = screen.Bounds;

                    if (minX > area.Left) minX = area.Left;
                    if (maxX < area.Left + area.Width) maxX = area.Left + area.Width;
                    if (minY > area.Top) minY = area.Top;
                    if (maxY < area.Top + area.Height) maxY = area.Top + area.Height;
                }

                var win = Window.GetWindow(this);
                win.Width = settings.Width;
                win.Height = settings.Height;
                // Each edge is clamped into the box while keeping at least 50 pixels before the
                // right and bottom limits; if maxY is 1080, a stored Top of 1200 becomes 1030.
                win.Top = (settings.Top < minY) ? minY : ((settings.Top > maxY - 50) ? maxY - 50 : settings.Top);
                win.Left = (settings.Left < minX) ? minX : ((settings.Left > maxX - 50) ? maxX - 50 : settings.Left);
            }
            catch (Exception) { }
        }

        private void OnWhiteListAccountsVerificationDone(object sender, EventArgs e)
        {
            // The second argument is true only when DialogResult equals MessageResult.OK.
            ViewHelper.CloseView(this, this.ViewModel.DialogResult.Equals(MessageResult.OK));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this);
            win.MinHeight = 500;
            win.MinWidth = 600;

            this.RestoreDefaultWindowSizeSettings();
            this.RestoreLayoutSettings();

            // Columns are removed after the saved layout is restored, so when the flag is false
            // these three columns stay hidden whatever the stored layout holds.
            if (!this.ViewModel.WhiteListAccountsVerificationParametr.BulkTransferOfSplitPayment)
            {
                this.GridView.Columns.Remove(this.EmptyBankAccountWarning);
                this.GridView.Columns.Remove(this.SplitPaymentCheck);
                this.GridView.Columns.Remove(this.VatAmount);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.SaveLayoutSettings();
            this.SaveDefaultWindowSizeSettings();
        }

        private void GridView_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            // Selection is reinitialized each time the grid receives a new items source.
            this.ViewModel.InitializeSelection();
        }

        private void GridView_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            this.ViewModel.UpdateSelectedItemsCount();
        }

        private void GridControl_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName == "AccountNumber")
                e.DisplayText = string.Format("{0:n2}", e.Value == null ? "" : e.Value.ToString());
        }

        private void ShowContractorAccountsFromCardIndex_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the current grid row is a WhiteListAccountsVerificationData2.
            if (!(this.GridView.CurrentItem is WhiteListAccountsVerificationData2 item))
                return;

            var id = item.ContractorId;
            // Every row of the same contractor is collected first, so the chosen account is
            // applied to all of that contractor's settlements.
            this.ViewModel.contractorSettlements = this.ViewModel.Source.Where(x => x.ContractorId == id).ToList();
            // The form opens view-only for the contractor's id and yields the selected
            // BankAccount, or null when nothing is chosen.
            var contractorBankAccount = this.cardIndexFormsNavigator.OpenForm(new OpenEditFormArgs("SelectContractorBankAccount", FormState.ViewOnly, id)).Get<BankAccount>();

            if (contractorBankAccount != null)
            {
                this.ViewModel.ChangeAccountNumberInContractorSettlements(contractorBankAccount.AccountNo, contractorBankAccount.Id, contractorBankAccount.WhiteList, contractorBankAccount.WhiteListDate);
                this.GridView.CurrentCellValue = contractorBankAccount.AccountNo;
            }

            // The cell editor is closed whether or not an account was chosen.
            this.GridView.View.CloseEditor();
        }

        private void PART_Editor_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            // Any earlier list is cleared first, so the popup only ever shows accounts of the
            // current row's contractor.
            var verificationData2 = this.GridView.CurrentItem as WhiteListAccountsVerificationData2;

            if (this.ViewModel.Accounts != null)
                this.ViewModel.Accounts.Clear();

            if (verificationData2 != null)
            {
                this.ViewModel.Accounts.Clear();
                this.ViewModel.contractorSettlements = this.ViewModel.Source.Where(x => x.ContractorId == verificationData2.ContractorId).ToList();

                foreach (var account in this.ViewModel.Source.Where(x => x.ContractorId == verificationData2.ContractorId).ToList().Select(x => new ContractorAccount
                {
                    ContractorId = x.ContractorId,
                    AccountNumber = x.AccountNumber,
                    AccountId = x.AccountId,
                    IsOnWhitelist = x.IsOnWhitelist,
                    VerificationDate = x.VerificationDate
                }).ToList().Distinct())
                    if (!this.ViewModel.Accounts.Any(x => x.AccountNumber == account.AccountNumber) && !string.IsNullOrEmpty(account.AccountNumber))
                        this.ViewModel.Accounts.Add(account);
            }

            this.ViewModel.RefreshLookUpEdit();
        }

        private void GridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            if (e.Column.FieldName == this.NumberColumn.FieldName)
            {
                // Rows in the number column are compared by their first run of digits: "FV 3/2024"
                // sorts before "FV 12/2024", since 3 is less than 12. No digits, or a run too
                // large for int, parse as 0.
                int.TryParse(Regex.Match(e.Value1.ToString(), @"\d+").Value, out int co);
                int.TryParse(Regex.Match(e.Value2.ToString(), @"\d+").Value, out int j);
                e.Result = co.CompareTo(j);
                e.Handled = true;
            }
        }

        private void PART_Editor_PopupClosing(object sender, ClosePopupEventArgs e)
        {
            // Closing the popup also ends cell editing, so the cell returns to display mode.
            this.GridView.View.CloseEditor();
        }
    }
}
