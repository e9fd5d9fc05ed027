/*
 * Shows a collection of AccountJpkMarkerRow items in a DevExpress grid and keeps a selected row,
 * identified by its Shortcut, in sync through the SelectedRow property. A new GridItemsSource is
 * pushed into the grid, and the row matching SelectedRow is focused, or the first row if none
 * matches. Focus changes then flip the rows' IsSelected flags and write the focused Shortcut back
 * to SelectedRow. The column layout is restored from an XML file under GridLayoutPath when that
 * path is set, and saved there on unload. Horizontal scrolling moves the Description cell element
 * by a translate transform.
 */
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Grid;
using Sage.PL.Common.Styles.Generic.Commons;
using Sage.PL.FK.Api.Interfaces.DTO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.IO;

namespace Sage.PL.FK.Api.ViewLayer.Controls
{
    public partial class AccountJpkMarkersGrid : UserControl
    {
        #region Constructor

        public AccountJpkMarkersGrid()
        {
            InitializeComponent();
            // The grid starts with no items until GridItemsSource supplies a collection.
            MainGridControl.ItemsSource = null;
        }

        #endregion

        #region EventHandlers

        private void AccountJpkMarkersGrid_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(MainGridControl);
        }

        private void AccountJpkMarkersGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            // A hidden instance does not save, so it cannot overwrite the file with a layout
            // nobody saw.
            if (!string.IsNullOrEmpty(GridLayoutPath) && Visibility == Visibility.Visible)
            {
                SaveLayout();
            }
        }
        private void SaveLayout()
        {
            // SaveLayoutToXml needs an existing folder, so the folder is created on first save.
            if (!Directory.Exists(GridLayoutPath))
            {
                Directory.CreateDirectory(GridLayoutPath);
            }

            // Clears the search text before saving so it is not carried into the layout file.
            MainGridControl.View.SearchString = null;
            // For example, a path of C:\L and a Name of Main give
            // C:\L\AccountJpkMarkersGrid-Main.xml. OnGridLayoutPathChanged builds the same name,
            // so both must change together, and instances with equal Names share one file.
            MainGridControl.SaveLayoutToXml(GridLayoutPath + @"\AccountJpkMarkersGrid-" + Name + @".xml");
        }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// A change runs OnGridItemsSourceChanged, which moves the collection into the grid and
        /// reselects a row.
        /// </summary>
        public static readonly DependencyProperty GridItemsSourceProperty = DependencyProperty.Register(
            "GridItemsSource",
            typeof(ObservableCollection<AccountJpkMarkerRow>),
            typeof(AccountJpkMarkersGrid),
            new FrameworkPropertyMetadata(
                null,
                OnGridItemsSourceChanged));

        public ObservableCollection<AccountJpkMarkerRow> GridItemsSource
        {
            get
            {
                return (ObservableCollection<AccountJpkMarkerRow>)GetValue(GridItemsSourceProperty);
            }

            set
            {
                SetValue(GridItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Registered without metadata, so the default is null and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty AccountsTextProperty = DependencyProperty.Register(
        "AccountsText",
        typeof(string),
        typeof(AccountJpkMarkersGrid));

        public string AccountsText
        {
            get { return (string)GetValue(AccountsTextProperty); }
            set { SetValue(AccountsTextProperty, value); }
        }

        public static readonly DependencyProperty PositionTextProperty = DependencyProperty.Register(
        "PositionText",
        typeof(string),
        typeof(AccountJpkMarkersGrid));

        public string PositionText
        {
            get { return (string)GetValue(PositionTextProperty); }
            set { SetValue(PositionTextProperty, value); }
        }

        public static readonly DependencyProperty PositionTextLabelProperty = DependencyProperty.Register(
        "PositionTextLabel",
        typeof(string),
        typeof(AccountJpkMarkersGrid));

        public string PositionTextLabel
        {
            get { return (string)GetValue(PositionTextLabelProperty); }
            set { SetValue(PositionTextLabelProperty, value); }
        }

        /// <summary>
        /// Holds the Shortcut of a row, not the row object. OnGridItemsSourceChanged reads it and
        /// MainGridControl_CurrentItemChanged writes it.
        /// </summary>
        public static readonly DependencyProperty SelectedRowProperty = DependencyProperty.Register(
        "SelectedRow",
        typeof(string),
        typeof(AccountJpkMarkersGrid));

        public string SelectedRow
        {
            get { return (string)GetValue(SelectedRowProperty); }
            set { SetValue(SelectedRowProperty, value); }
        }

        /// <summary>
        /// The update is wrapped in BeginDataUpdate and EndDataUpdate. SelectedRow is copied before
        /// the source is swapped, because selecting a row raises CurrentItemChanged, which rewrites
        /// SelectedRow.
        /// </summary>
        private static void OnGridItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as AccountJpkMarkersGrid;
            if (instance != null)
            {
                instance.MainGridControl.BeginDataUpdate();

                instance._initSelectedRow = instance.SelectedRow;
                instance.MainGridControl.ItemsSource = (ObservableCollection<AccountJpkMarkerRow>)e.NewValue;

                // A null SelectedRow is searched as an empty string. If no Shortcut matches, the
                // handle falls back to 0, the first row.
                int rowHandle = instance.MainGridControl.FindRowByValue(nameof(AccountJpkMarkerRow.Shortcut), instance._initSelectedRow ?? String.Empty);
                if (rowHandle == DataControlBase.InvalidRowHandle)
                {
                    rowHandle = 0;
                }

                // Clears any earlier selection, then selects and focuses the chosen handle.
                instance.MainGridControl.UnselectAll();
                instance.MainGridControl.SelectItem(rowHandle);
                instance.MainGridControl.View.FocusedRowHandle = rowHandle;
                instance.MainGridControl.SelectItem(rowHandle);

                instance.MainGridControl.EndDataUpdate();
            }
        }
        /// <summary>
        /// The SelectedRow value captured at the last source change.
        /// MainGridControl_CurrentItemChanged compares against it.
        /// </summary>
        private string _initSelectedRow;

        public static readonly DependencyProperty GridLayoutPathProperty = DependencyProperty.Register(
            "GridLayoutPath",
            typeof(string),
            typeof(AccountJpkMarkersGrid),
            new FrameworkPropertyMetadata(
                null,
                OnGridLayoutPathChanged));

        public string GridLayoutPath
        {
            get
            {
                return (string)GetValue(GridLayoutPathProperty);
            }

            set
            {
                SetValue(GridLayoutPathProperty, value);
            }
        }

        /// <summary>
        /// A restore happens only when the new value is a non-null string and the control is
        /// visible at that moment. Setting the path while hidden restores nothing later, and a
        /// missing file leaves the XAML layout in place.
        /// </summary>
        private static void OnGridLayoutPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && e.NewValue is string layoutPath)
            {
                var instance = d as AccountJpkMarkersGrid;
                if (instance != null)
                {
                    if (instance.Visibility == Visibility.Visible)
                    {
                        string fileNamePath = instance.GridLayoutPath + @"\AccountJpkMarkersGrid-" + instance.Name + @".xml";
                        if (File.Exists(fileNamePath))
                        {
                            instance.MainGridControl.RestoreLayoutFromXml(fileNamePath);
                        }
                    }
                }
            }
        }
        #endregion
        #region GridEvents

        private void MainGridControl_OnBeforeLoadLayout(object sender, BeforeLoadLayoutEventArgs e)
        {
            // A layout file saved under a different layout version is refused, and the grid keeps
            // its current layout.
            if (e.RestoredVersion != DXSerializer.GetLayoutVersion(MainGridControl))
                e.Allow = false;
        }

        private void MainGridControl_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // Only the focused row keeps IsSelected set, because the previous row is cleared
            // before the new one is marked.
            if (e.OldItem is AccountJpkMarkerRow prev)
            {
                prev.IsSelected = false;
            }

            if (e.NewItem is AccountJpkMarkerRow curr)
            {
                curr.IsSelected = true;
                // If focus is on the row captured in _initSelectedRow, SelectedRow becomes null.
                // For example, with the capture "A", moving to "B" sets "B" and returning to "A"
                // sets null.
                this.SelectedRow = _initSelectedRow == curr.Shortcut ? null : curr.Shortcut;
            }
        }

        #region Przewijanie kolumny 'Description'

        private void TableView_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TableView tableView)
            {
                try
                {
                    // Takes the first ScrollViewer under the table view and keeps it in a field,
                    // so TableView_Unloaded can detach the handler. Any exception is swallowed,
                    // and then the Description cell does not follow scrolling.
                    _tableViewScrollViewer = VisualTreeExtensions
                        .WalkDown(tableView, false, dp => dp is ScrollViewer) as ScrollViewer;
                    if (_tableViewScrollViewer != null)
                    {
                        _tableViewScrollViewer.ScrollChanged += TableViewScrollViewer_ScrollChanged;
                    }
                }
                catch (Exception) { }
            }
        }

        private void TableView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here keeps a later Loaded from adding a second handler to the same viewer.
            if (_tableViewScrollViewer != null)
            {
                _tableViewScrollViewer.ScrollChanged -= TableViewScrollViewer_ScrollChanged;
                _tableViewScrollViewer = null;
            }
        }

        private void TableViewScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Vertical-only scrolls leave the Description cell alone.
            if (e.HorizontalChange == 0)
                return;

            // The column is looked up by field name on every scroll. If it is absent, nothing
            // moves.
            GridColumn descriptionColumn = MainGridControl.Columns
                .FirstOrDefault(c => c.FieldName == nameof(AccountJpkMarkerRow.Description));
            if (descriptionColumn == null)
                return;

            try
            {
                // Takes the first descendant whose DataContext is the column object itself.
                FrameworkElement descriptionEditor = VisualTreeExtensions
                    .WalkDown(MainGridControl, false, dp => dp is FrameworkElement fe && fe.DataContext == descriptionColumn) as FrameworkElement;
                if (descriptionEditor == null)
                    return;

                // An existing TranslateTransform is reused. Any other RenderTransform is replaced
                // by a new one.
                TranslateTransform transform = descriptionEditor.RenderTransform as TranslateTransform;
                if (transform == null)
                {
                    transform = new TranslateTransform();
                    descriptionEditor.RenderTransform = transform;
                }

                // X is set to the absolute offset rather than adding the change. For example, an
                // offset of 120 moves the element right 120 pixels, the distance the content
                // scrolled left, so it stays in place on screen.
                transform.X = e.HorizontalOffset;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Set in TableView_Loaded and cleared in TableView_Unloaded.
        /// </summary>
        private ScrollViewer _tableViewScrollViewer;

        #endregion

        #endregion        
    }
}
