/*
 * A WPF user control shows AccountsMarkersRPDRow items in a DevExpress grid whose DataContext is
 * the injected view model. It handles editing of the CorrectionAmount column, notes on rows,
 * keyboard shortcuts, clipboard copying, and export to XLSX and PDF. OnLoaded connects the view
 * model's CloseView delegate and EditChanged event, runs OnLoadedCommand and restores a saved grid
 * layout. UserControl_Unloaded removes the handler and writes the layout back to the same file.
 * Selection, focus and edit-mode changes all go through ShowEditorOnCurrentRow, which reopens the
 * editor on the remembered row, and every accepted cell change makes the view model recalculate
 * its rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using DevExpress.XtraPrinting;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Interfaces;
using Sage.PL.Company.Interfaces.DTO;
using Sage.PL.Company.Interfaces.Repositories;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Views;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.Reports;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using DataFormats = System.Windows.DataFormats;
using Clipboard = System.Windows.Clipboard;
using Margins = System.Drawing.Printing.Margins;
using Sage.PL.Common.Application;
using Sage.PL.Common.Styles.Generic.Behaviors;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for AccountsMarkersRPDView.xaml
    /// </summary>
    public partial class AccountsMarkersRPDView : System.Windows.Controls.UserControl, IAskBeforeClose, ICustomZoomAreas, IKeyboardFocusable
    {
        private readonly IAccountsMarkersRPDUIService _accountsMarkersRPDUIService;
        private readonly AccountsMarkersRPDViewModel _viewModel;
        private readonly IApplicationInfo _applicationInfo;
        private readonly ICompanyDataNavigator _companyDataNavigator;
        private readonly IDateProvider _dateProvider;

        /// <summary>
        /// Default file name offered by both the XLSX save dialog and the PDF path helper.
        /// </summary>
        private const string FileName = "Rozliczenie_Podatku_Dochodowego_JPK_KR_PD";
        /// <summary>
        /// Used only as the fourth line (index 3) of the PDF report header.
        /// </summary>
        private const string ReportName = "Rozliczenie Podatku Dochodowego JPK_KR_PD";
        private readonly IShowMessage _showMessage;
        /// <summary>
        /// Row handle saved in MainGridControl_SelectedItemChanged and restored by
        /// ShowEditorOnCurrentRow. Until the first selection change it keeps the int default of 0.
        /// </summary>
        private int _focusedRowHandle;
        /// <summary>
        /// Folder holding the grid layout file. OnLoaded and SaveLayout both append the same
        /// "\AccountsMarkersRPDView.xml" name, so they read and write one file.
        /// </summary>
        private string _gridLayoutPath;

        /// <summary>
        /// The three header and footer XAML strings are taken once per type and parsed into new
        /// DataTemplates by CreateTemplate on every PDF export.
        /// </summary>
        private static string pageHeaderXaml = ReportTemplates.PageHeaderXaml;
        private static string reportHeaderXaml = ReportTemplates.ReportHeaderXaml;
        private static string pageFooterXaml = ReportTemplates.PageFooterXaml;

        /// <summary>
        /// Only stores dependencies and sets DataContext. Event wiring and loading of data and
        /// layout wait for OnLoaded, so nothing touches the view model's commands before the
        /// control is loaded.
        /// </summary>
        public AccountsMarkersRPDView(AccountsMarkersRPDViewModel viewModel, IAccountsMarkersRPDUIService accountsMarkersRPDUIService, IShowMessage showMessage, ICompanyDataNavigator companyDataNavigator, IDateProvider dateProvider, IApplicationInfo applicationInfo, ApplicationFolders applicationFolders)
        {
            InitializeComponent();
            DataContext = viewModel;
            _viewModel = viewModel;
            _accountsMarkersRPDUIService = accountsMarkersRPDUIService;
            _showMessage = showMessage;
            _dateProvider = dateProvider;
            _companyDataNavigator = companyDataNavigator;
            _applicationInfo = applicationInfo;
            _gridLayoutPath = applicationFolders.WindowsUserApplicationDataFolder;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Lets the view model close the hosting view. Whatever flag the view model would pass
            // is dropped, because CloseView always closes with true.
            _viewModel.CloseView = () =>
            {
                CloseView(true);
            };

            // Paired with the unsubscribe in UserControl_Unloaded, so a load followed by an unload
            // leaves no extra handler.
            _viewModel.EditChanged += _viewModel_EditChanged;
            _viewModel.OnLoadedCommand.Execute(null);

            string layoutFile = _gridLayoutPath + @"\AccountsMarkersRPDView.xml";
            // With no saved file the grid keeps the layout defined in XAML.
            if (File.Exists(layoutFile))
            {
                MainGridControl.RestoreLayoutFromXml(layoutFile);
            }
        }

        /// <summary>
        /// Exports the grid as it is displayed to an XLSX file chosen in a WinForms save dialog.
        /// Despite its name, pdfPath holds the chosen .xlsx path, which is used later to open the
        /// file.
        /// </summary>
        public void ExportToExcel()
        {
            string pdfPath = "";
            bool result = false;

            using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
            {

                saveFileDialog.Filter = "*.xlsx|*.xlsx";

                saveFileDialog.FileName = FileName;
                System.Windows.Forms.DialogResult dialogResult = saveFileDialog.ShowDialog();
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    pdfPath = saveFileDialog.FileName;
                    try
                    {
                        // OpenFile creates or overwrites the chosen file, and the using block
                        // closes the stream once the export ends.
                        using (Stream fs = saveFileDialog.OpenFile())
                        {
                            if (MainGridControl?.View != null)
                            {
                                // The notes column is bound to NoteLabel on screen. It is switched
                                // to Note for the export so the sheet carries the note text. The
                                // Columns indexer looks columns up by field name, so after this
                                // rename the same column is found as "Note".
                                MainGridControl.Columns["NoteLabel"].FieldName = "Note";
                                // The WYSIWYG export type writes the grid's visible layout and
                                // formatting rather than a data-only export.
                                MainGridControl.View.ExportToXlsx(fs, new DevExpress.XtraPrinting.XlsxExportOptionsEx  { ExportType = DevExpress.Export.ExportType.WYSIWYG });
                                result = true;

                                // Restores the on-screen binding and refreshes so the grid shows
                                // labels again.
                                MainGridControl.Columns["Note"].FieldName = "NoteLabel";
                                MainGridControl.RefreshData();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _showMessage.ShowError("Wystąpił błąd podczas eksportowania do Excela: " + ex.Message, "Błąd");
                    }

                    // The offer to open the file appears only when the Excel COM ProgID is
                    // registered and the export reached result = true. The file is opened through
                    // Process.Start with its path.
                    if (Type.GetTypeFromProgID("Excel.Application") != null)
                    {
                        if (result && (_showMessage.ShowQuestion("Zakończono eksport danych do Excel.\nCzy chcesz otworzyć plik?") ==
                                       MessageResult.MBResultYes))
                        {
                            System.Diagnostics.Process.Start(pdfPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a landscape PDF of the grid with company headers and a print footer. A null or
        /// empty path from ExportDataHelper means the user cancelled, so the method returns before
        /// doing any work.
        /// </summary>
        public void ExportToPDF()
        {
            bool result = false;
            string pdfPath = ExportDataHelper.GetSavePathPdf(_showMessage, FileName, "");
            if (string.IsNullOrEmpty(pdfPath))
                return;

            using (new WaitCursor())
            {
                try
                {
                    // Sets a 10-point font for the grid's printed cells only. The on-screen style
                    // is unchanged.
                    Style cellStyle = new Style();
                    cellStyle.Setters.Add(new Setter(FontSizeProperty, 10.0));

                    MainGridControl.View.PrintCellStyle = cellStyle;
                    // The page header uses all four slots. The report header fills indices 0–4 and
                    // leaves index 5 null.
                    string[] pageHeader = new string[4];
                    string[] reportHeader = new string[6];

                    // Company data is read for the current posting date, so name, address and NIP
                    // match that date rather than today.
                    DateTime date = _dateProvider.GetCurrentPostingDate();
                    CompanyData company = _companyDataNavigator.GetCompanyData(date);

                    // Worked example: HouseNo "12" with ApartmentNo "5" ends in "12 /5", because a
                    // space sits before the interpolated part. An empty ApartmentNo leaves "12 "
                    // with a trailing space.
                    string address = $"{company.Address.PostCode} {company.Address.City} ul. {company.Address.Street} {company.Address.HouseNo} { (string.IsNullOrEmpty(company.Address.ApartmentNo) ? "" : "/" + company.Address.ApartmentNo)}";

                    reportHeader[0] = pageHeader[0] = company.Name;
                    reportHeader[1] = pageHeader[1] = address;
                    reportHeader[2] = pageHeader[2] = "NIP: " + company.Nip;
                    reportHeader[3] = ReportName;
                    // No separator is inserted, so the text is "ROK" followed directly by the year
                    // digits.
                    reportHeader[4] = pageHeader[3] = "ROK" + _dateProvider.GetCurrentYear();

                    // Wraps the grid view in a printable link. Each template receives its data
                    // array or string, and the margins are 20 in System.Drawing.Printing units
                    // (hundredths of an inch) on every side.
                    CompositeLink compositeLink = new CompositeLink(new List<TemplatedLink>()
                        {
                            new PrintableControlLink(MainGridControl.View)
                        })
                    {
                        // The footer date comes from DateTime.Now in yyyy-MM-dd format, not from
                        // the posting date used for the headers.
                        PageHeaderTemplate = CreateTemplate(pageHeaderXaml),
                        PageHeaderData = pageHeader,

                        ReportHeaderTemplate = CreateTemplate(reportHeaderXaml),
                        ReportHeaderData = reportHeader,

                        PageFooterTemplate = CreateTemplate(pageFooterXaml),
                        PageFooterData = $"Druk:  {DateTime.Now.ToString("yyyy-MM-dd")} {_applicationInfo.ProductNameWithLineAndCompany} {VersionHelpers.GetReadableVersion(_applicationInfo.ProductVersion)}",

                        Landscape = true,
                        Margins = new Margins(20, 20, 20, 20)
                    };

                    // Must be attached before ExportToPdf builds the pages, or the page header
                    // would also print on the page that carries the report footer.
                    compositeLink.PrintingSystem.BeforeBuildPages += OnBeforeBuildPages;

                    compositeLink.ExportToPdf(pdfPath);
                    result = true;
                }
                catch (Exception ex)
                {
                    _showMessage.ShowError("Wystąpił błąd podczas eksportowania do PDF: " + ex.Message, "Błąd");
                }
                finally
                {
                    // Runs whether the export succeeded or threw.
                    MemoryCleanupHelper.Collect();
                }
            }
            // The question is asked after the wait cursor has been disposed, so the normal cursor
            // shows during the prompt.
            if (result && (_showMessage.ShowQuestion("Zakończono eksport danych do PDF.\nCzy chcesz otworzyć plik?") ==
                           MessageResult.MBResultYes))
            {
                Process.Start(pdfPath);
            }
        }

        /// <summary>
        /// Asks only when the view model reports changed data and is in edit mode. Yes saves
        /// RowsList through the UI service and allows closing, No discards the changes, and Cancel
        /// refocuses the grid and blocks closing. Any other answer falls through to true.
        /// </summary>
        public bool CanClose()
        {
            if (_viewModel.IsDataChanged && _viewModel.EditMode)
            {
                MessageResult result = _showMessage.ShowMessage("Czy zapisać zmiany?", "Pytanie",
                    PossibleResults.MBResultYesNoCancel, MessageType.MBQuestion, MessageResult.MBResultOK);
                if (result == MessageResult.MBResultYes)
                {
                    _accountsMarkersRPDUIService.SaveRPDData(_viewModel.RowsList);
                    return true;
                }
                else if (result == MessageResult.MBResultNo)
                    return true;
                else if (result == MessageResult.MBResultCancel)
                {
                    SetKeyboardFocus();
                    return false;
                }
            }
            return true;
        }

        public void SetKeyboardFocus()
        {
            Keyboard.Focus(MainGridControl);
        }

        /// <summary>
        /// Przelicza kwoty pozycji z obrotów kont o znacznikach PD, dla parametrów (bufor) wybranych w oknie parametrów
        /// </summary>
        private void CalculateButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ShowParametersAndCalculateAmounts();
        }

        private void NoteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The type pattern skips the dialog when no row is focused or the focused object is
            // not a data row.
            if (MainGridControl.GetFocusedRow() is AccountsMarkersRPDRow row)
                ShowNoteDialog(row);
        }


        /// <summary>
        /// Opens the note dialog only for a double-click on a NoteLabel cell of a real row. The
        /// int.MinValue handle and hits with no column are excluded.
        /// </summary>
        private void TableView_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            if (sender is TableView)
            {
                GridViewHitInfoBase hitInfo = e.HitInfo;
                if (hitInfo?.Column != null && hitInfo.RowHandle != int.MinValue)
                {
                    GridColumn column = hitInfo.Column;
                    if (MainGridControl.GetRow(hitInfo.RowHandle) is AccountsMarkersRPDRow row)
                    {
                        if (column.FieldName == "NoteLabel" && row != null)
                            ShowNoteDialog(row);
                    }
                }
            }
        }

        private void TableView_OnShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            // Deferred to Background priority so the editor exists when this runs. Selecting all
            // text lets typing replace the whole value.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MainGridControl.View.ActiveEditor is SpinEdit spinEdit)
                {
                    spinEdit?.SelectAll();
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Passes the current year id, the row Symbol and a caption built from Field and
        /// Description to the dialog. The row's note and importance flag change only when the
        /// dialog returns true, and focus goes back to the grid either way.
        /// </summary>
        private void ShowNoteDialog(AccountsMarkersRPDRow row)
        {
            short currentYearId = _dateProvider.GetCurrentYearId();
            (bool result, string note, bool isImportant) = _accountsMarkersRPDUIService.ShowRPDNoteDialog(currentYearId,
                row.Symbol, "Pozycja: " + row.Field + " " + row.Description);
            if (result)
            {
                row.IsImportantNote = isImportant;
                row.Note = note;
            }
            SetKeyboardFocus();
        }
        private void _viewModel_EditChanged(object sender, EventArgs e)
        {
            ShowEditorOnCurrentRow();
        }

        /// <summary>
        /// Puts focus on the remembered row and the CorrectionAmount column, then opens its editor.
        /// First throws if no column has that field name. Focus and ShowEditor are queued at
        /// Background priority so they run after the current selection or focus change has
        /// finished.
        /// </summary>
        private void ShowEditorOnCurrentRow()
        {
            MainGridControl.View.FocusedRowHandle = _focusedRowHandle;
            MainGridControl.CurrentColumn = MainGridControl.Columns.First(x => x.FieldName == "CorrectionAmount");
            Dispatcher.BeginInvoke(new Action(() =>
            {
                tableView.Focus();
                MainGridControl.View.ShowEditor();
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Finds the document's page header band and keeps it off the page with the report footer.
        /// SingleOrDefault throws if more than one page header band exists.
        /// </summary>
        private void OnBeforeBuildPages(object sender, EventArgs e)
        {
            var root = (sender as PrintingSystemBase).PrintingDocument.Root;
            var targetBand = root.Bands.OfType<DevExpress.XtraPrinting.Native.DocumentBand>().SingleOrDefault(x => x.Kind == DevExpress.XtraPrinting.Native.DocumentBandKind.PageHeader);
            if (targetBand != null)
            {
                targetBand.PrintOn = DevExpress.XtraReports.UI.PrintOnPages.NotWithReportFooter;
            }
        }

        /// <summary>
        /// Parses a template string with the default WPF namespace and the x, dxe and dxp prefixes
        /// already mapped, so the template XAML can use them without declaring xmlns. The cast
        /// throws if the root element is not a DataTemplate.
        /// </summary>
        private DataTemplate CreateTemplate(string xaml)
        {
            var context = new ParserContext();
            context.XamlTypeMapper = new XamlTypeMapper(Array.Empty<string>());
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            context.XmlnsDictionary.Add("dxe", "http://schemas.devexpress.com/winfx/2008/xaml/editors");
            context.XmlnsDictionary.Add("dxp", "http://schemas.devexpress.com/winfx/2008/xaml/printing");
            return (DataTemplate) XamlReader.Parse(xaml, context);
        }

        /// <summary>
        /// The result parameter is ignored, and the view is always closed with true.
        /// </summary>
        private void CloseView(bool result)
        {
            ViewHelper.CloseView(this, true);
        }

        /// <summary>
        /// Commits the editor and recalculates only when a value is cleared (non-null to null) or
        /// the new text parses as a decimal in the current culture. Example: typing "12" posts and
        /// recalculates, while a lone "-" does not.
        /// </summary>
        private void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            if ((e.Value == null && e.OldValue != null) ||
                (e.Value != null && decimal.TryParse(e.Value.ToString(), out _)))
            {
                MainGridControl.View.PostEditor();
                _viewModel.CalculateRowsValues();
            }
                
        }

        private void tableView_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When keyboard focus enters the table view, the editor is reopened on the remembered
            // row.
            if ((bool)e.NewValue)
            {
                ShowEditorOnCurrentRow();
            }
        }

        private void MainGridControl_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // The handle is stored before ShowEditorOnCurrentRow, which reads it.
            _focusedRowHandle = MainGridControl.View.FocusedRowHandle;
            ShowEditorOnCurrentRow();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _viewModel.EditChanged -= _viewModel_EditChanged;
            // The layout is saved only when a folder path is known and the control is visible at
            // unload time.
            if (!string.IsNullOrEmpty(_gridLayoutPath) && Visibility == Visibility.Visible)
            {
                SaveLayout();
            }
        }

        private void SaveLayout()
        {
            if (!Directory.Exists(_gridLayoutPath))
            {
                Directory.CreateDirectory(_gridLayoutPath);
            }
            // Clears the search text so it is not stored in the saved layout.
            MainGridControl.View.SearchString = null;
            MainGridControl.SaveLayoutToXml(_gridLayoutPath + @"\AccountsMarkersRPDView.xml");
        }

        /// <summary>
        /// Ctrl+Enter runs Edit, Shift+Enter runs Save, Shift+Esc runs Cancel, and Ctrl+N or Alt+N
        /// opens the focused row's note. Modifiers are compared for equality, so adding another
        /// modifier disables a shortcut. Alt combinations report their key in SystemKey, which is
        /// why the N test reads it.
        /// </summary>
        private void UserControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && e.KeyboardDevice.Modifiers == ModifierKeys.Control &&
                _viewModel.EditCommand.CanExecute(null))
            {
                _viewModel.EditCommand.Execute(null);
            }

            if (e.Key == Key.Return && e.KeyboardDevice.Modifiers == ModifierKeys.Shift &&
               _viewModel.SaveCommand.CanExecute(null))
            {
                _viewModel.SaveCommand.Execute(null);
            }

            if (e.Key == Key.Escape && e.KeyboardDevice.Modifiers == ModifierKeys.Shift &&
                _viewModel.CancelCommand.CanExecute(null))
            {
                _viewModel.CancelCommand.Execute(null);
            }

            if ((e.Key == Key.N && e.KeyboardDevice.Modifiers == ModifierKeys.Control) ||
                (e.SystemKey == Key.N && e.KeyboardDevice.Modifiers == ModifierKeys.Alt))
            {
                if (MainGridControl.GetFocusedRow() is AccountsMarkersRPDRow row)
                    ShowNoteDialog(row);
            }
        }

        private void MainGridControl_OnCopyingToClipboard(object sender, CopyingToClipboardEventArgs e)
        {
            // Replaces the grid's own copy with the custom text, and Handled stops the default
            // copy.
            Clipboard.Clear();
            Clipboard.SetData(DataFormats.Text, GetDataForClipboard());
            e.Handled = true;
        }

        /// <summary>
        /// The header lists the visible column headers, but every row always writes the same eight
        /// fields in a fixed order, whatever the visibility or order of the columns. Calculated and
        /// correction amounts appear only on non-main rows and only when they are non-null and
        /// non-zero, in F2 format (12.5 gives "12.50", 0 gives ""). FinalAmount is blank only for a
        /// non-main row holding zero. A non-empty note becomes "Notatka", with " WAŻNA" appended
        /// when it is important.
        /// </summary>
        private string GetDataForClipboard()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

            string header = string.Join("\t", MainGridControl.Columns.Where(col => col.Visible).Select(col => col.Header));
            stringBuilder.AppendLine(header);

            // When SelectedItems is not an IList or is empty, only the header line is returned.
            if (MainGridControl.SelectedItems is IList source && source.Count > 0)
            {
                foreach (object item in source)
                {
                    if (item is AccountsMarkersRPDRow row)
                    {
                        string rowData = string.Join("\t",
                            row.Field ?? "",
                            row.Description ?? "",
                            row.JpkMarkerPD ?? "",
                            row.JpkMarkerPDPB ?? "",
                            !row.IsMain && row.CalculatedAmount is not null and not 0.0M ? $"{row.CalculatedAmount:F2}" : "",
                            !row.IsMain && row.CorrectionAmount is not null and not 0.0M ? $"{row.CorrectionAmount:F2}" : "",
                            !row.IsMain && row.FinalAmount is 0.0M ? "" : $"{row.FinalAmount:F2}",
                            string.IsNullOrEmpty(row.Note) ? "" : "Notatka" + (row.IsImportantNote ? " WAŻNA" : ""));

                        stringBuilder.AppendLine(rowData);
                    }
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// While a SpinEdit is active in edit mode, Left and Right are kept inside the cell. With
        /// text selected, for example right after SelectAll when the editor opens, the first arrow
        /// moves the caret to the start and is swallowed.
        /// </summary>
        private void tableView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (MainGridControl.View.ActiveEditor is SpinEdit spinEdit)
            {
                if (_viewModel.EditMode)
                {
                    if (e.Key == Key.Right || e.Key == Key.Left)
                    {
                        // Check if the spinEdit is in edit mode and has selected text
                        if (spinEdit.IsEditorActive && spinEdit.SelectedText.Length > 0)
                        {
                            // Move caret position to the beginning of the text and set the Handled property to true
                            spinEdit.CaretIndex = 0;
                            e.Handled = true;
                        }
                        else
                        {
                            // The caret is compared with the display text length after spaces are
                            // removed. Right at the end and Left at position 0 are swallowed, so
                            // the arrows do not move to another cell.
                            if (spinEdit.CaretIndex == (spinEdit.DisplayText.Replace(" ", "")).ToString().Length &&
                                e.Key == Key.Right)
                            {
                                e.Handled = true;
                            }
                            else if (spinEdit.CaretIndex == 0 && e.Key == Key.Left)
                            {
                                e.Handled = true;
                            }
                        }
                    }                     
                }
            }
        }
    }
}
