/*
 * Links a tree list control to a layout manager view model, which is taken from this control's
 * DataContext, so that saved column layouts can be listed, saved, restored and compared. Setting
 * TreeListControlToApplyLayout runs the property-changed callback, which calls Initialize.
 * Initialize waits for the tree's Loaded event and then hands the view model delegates that
 * capture, compare and restore the tree's layout. While the control is open, restores run through
 * the dispatcher and record a comparison snapshot. ClosingFrame asks the view model to persist the
 * layout when it has changed, then clears the delegates and references so neither side keeps the
 * other alive.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Controls.Views;
using Sage.PL.Common.Metadata.API.Extensions;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    public partial class TreeLayoutManager : UserControl, IClosingFrame
    {
        /// <summary>
        /// When this is set, the callback decides whether the control is usable and then starts
        /// initialization.
        /// </summary>
        public static readonly DependencyProperty TreeListControlToApplyLayoutProperty = DependencyProperty.Register(
                    "TreeListControlToApplyLayout", typeof(TreeListControl), typeof(TreeLayoutManager), new PropertyMetadata(null, TreeListControlToApplyLayoutPropertyChangedCallback));
        public static readonly DependencyProperty ApplicationNameProperty = DependencyProperty.Register("ApplicationName", typeof(string), typeof(TreeLayoutManager));
        public static readonly DependencyProperty LayoutTypeNameProperty = DependencyProperty.Register("LayoutTypeName", typeof(string), typeof(TreeLayoutManager));
        private LayoutManagerViewModel viewModel;
        private SaveGridLayoutSimpleViewModel saveGridLayoutViewModel;

        public TreeLayoutManager()
        {
            InitializeComponent();
        }

        public TreeListControl TreeListControlToApplyLayout
        {
            get { return (TreeListControl)GetValue(TreeListControlToApplyLayoutProperty); }
            set { SetValue(TreeListControlToApplyLayoutProperty, value); }
        }

        public string ApplicationName
        {
            get { return (string)GetValue(ApplicationNameProperty); }
            set { SetValue(ApplicationNameProperty, value); }
        }

        public string LayoutTypeName
        {
            // The stored value gets a fixed prefix, so "Accounts" reads back as "Layout_Accounts".
            // This prefixed name is the key passed to InitializeGridControlLayouts.
            get { return "Layout_" + (string)GetValue(LayoutTypeNameProperty); }
            set { SetValue(LayoutTypeNameProperty, value); }
        }

        /// <summary>
        /// This is the column snapshot used for change detection, not the full layout XML.
        /// </summary>
        public string CurrentLayout => GetCurrentGridLayoutForComparsion();

        public bool ShowAutoFilterRow { get; set; } = false;

        public bool UseRowIndent { get; set; }

        /// <summary>
        /// Nothing happens when no tree is bound, for example when the property has just been
        /// cleared in ClosingFrame.
        /// </summary>
        public void Initialize()
        {
            if (TreeListControlToApplyLayout is not null)
            {
                SetViewModel(new SaveGridLayoutSimpleViewModel());
                var treeListControlToApplyLayout = TreeListControlToApplyLayout;
                if (treeListControlToApplyLayout is not null)
                {
                    // View model wiring is deferred until the tree has loaded, so the layout
                    // delegates never run against an unloaded tree.
                    treeListControlToApplyLayout.Loaded += TreeListControlToApplyLayout_AfterTreeListControlBinding;
                }
                else
                {
                    TreeListControlToApplyLayout.Loaded += TreeListControlToApplyLayout_Loaded;
                }
            }
        }

        private void TreeListControlToApplyLayout_AfterTreeListControlBinding()
        {
            var treeListControlToApplyLayout = TreeListControlToApplyLayout;
            if (treeListControlToApplyLayout is not null)
            {
                treeListControlToApplyLayout.Loaded -= TreeListControlToApplyLayout_AfterTreeListControlBinding;
                InitializeViewModel();
            }
        }

        /// <summary>
        /// Detaches itself on first run, so wiring happens only once per subscription.
        /// </summary>
        private void TreeListControlToApplyLayout_Loaded(object sender, EventArgs e)
        {
            if (TreeListControlToApplyLayout is not null)
            {
                TreeListControlToApplyLayout.Loaded -= TreeListControlToApplyLayout_Loaded;
                InitializeViewModel();
            }
        }

        public bool DoesLayoutAreEqual()
        {
            // If no layout has been restored yet, RestoredLayout is null and this returns true, so
            // there is no change to persist. Otherwise the restored snapshot is compared with the
            // current column snapshot as an ordinal string comparison.
            return viewModel.RestoredLayout == null || string.Equals(viewModel.RestoredLayout, CurrentLayout);
        }

        private static void TreeListControlToApplyLayoutPropertyChangedCallback(DependencyObject TreeLayoutManager,
        DependencyPropertyChangedEventArgs e)
        {
            if (TreeLayoutManager is not null)
            {
                TreeListControl treeListControl = null;
                // A tree list that contains this control takes precedence over the value just
                // assigned.
                treeListControl = VisualTreeHelpers.FindAncestor<TreeListControl>(TreeLayoutManager);

                if (treeListControl == null && e.NewValue is TreeListControl)
                {
                    treeListControl = e.NewValue as TreeListControl;
                }

                if (treeListControl == null) 
                { 
                    // Visibility is set to Hidden when there is no tree at all. ClosingFrame
                    // checks for Hidden to skip persisting the layout. Clearing the property in
                    // ClosingFrame also comes through here, with a null NewValue.
                    ReflectionHelper.SetPropertyValue(TreeLayoutManager, "Visibility", Visibility.Hidden);
                } 

                ((TreeLayoutManager)TreeLayoutManager).Initialize();
            }
        }

        private void LayoutSelector_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // The change is deferred so it runs after the editor has finished handling the new
            // value, which leaves the selector text unhighlighted.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LayoutSelector.SelectionLength = 0;
            }));
        }

        public event EventHandler LayoutChanged;

        private void RestoreGridLayout(string layout)
                    {
                        // The feature flags are read from the XML before the tree is restored. The
                        // snapshot is taken after the restore, so later comparisons measure
                        // changes from the restored state.
                        Dispatcher.InvokeAsync(() =>
                        {
                            ShowAutoFilterRow = GetShowAutoFilterRow(layout);
                            UseRowIndent = GetUseRowIndent(layout);
                            using (var stream = ConvertStringToStream(layout))
                            {
                                TreeListControlToApplyLayout.RestoreLayoutFromStream(stream);
                                viewModel.RestoredLayout = GetCurrentGridLayoutForComparsion();
                                LayoutChanged?.Invoke(this, new EventArgs());
                            }
                        });
                    }

        private string GetCurrentGridLayout()
        {
            using (var stream = new MemoryStream())
            {
                TreeListControlToApplyLayout.SaveLayoutToStream(stream);
                return ConvertStreamToString(stream);
            }
        }

        private string GetCurrentGridLayoutForComparsion()
        {
            var stringBuilder = new StringBuilder();
            // The visible indexes are offset by one when multi-select is off. For example, with
            // visible columns Name at index 0 and Code at index 1 and SelectionMode None, the
            // result is "1Name2Code".
            var indexShift = TreeListControlToApplyLayout.SelectionMode == MultiSelectMode.None ? 1 : 0;

            // Columns are sorted by display position, so the string depends on what the user sees
            // and not on the order of the Columns collection.
            foreach (var column in TreeListControlToApplyLayout.Columns.OrderBy(x => x.ActualVisibleIndex))
            {
                if (column.Visible)
                {
                    stringBuilder.Append(Convert.ToInt32(column.ActualVisibleIndex + indexShift));
                    stringBuilder.Append(column.FieldName);
                }

            }

            return stringBuilder.ToString();
        }
        
        private bool GetShowAutoFilterRow(string layout)
        {
            // Takes the first property element whose name attribute matches. Its text must parse
            // as a boolean, which is case-insensitive ("True" or "false"). If the element is
            // missing or the text doesn't parse, the default below is used.
            var booleanValue = layout.GetXDocument().Descendants("property")
                .Where(x => (string)x.Attribute("name") == "ShowAutoFilterRow")
                .Select(x => x).FirstOrDefault();

            if (booleanValue is not null)
            {
                if (bool.TryParse(booleanValue.Value, out bool result))
                {
                    return result;
                }
            }
            // The auto filter row defaults to off.
            return false;
        }
        
        private bool GetUseRowIndent(string layout)
        {
            var booleanValue = layout.GetXDocument().Descendants("property")
                .Where(x => (string)x.Attribute("name") == "UseRowIndent")
                .Select(x => x).FirstOrDefault();

            if (booleanValue is not null)
            {
                if (bool.TryParse(booleanValue.Value, out bool result))
                {
                    return result;
                }
            }
            // Unlike the filter flag, row indent defaults to on when it is absent or unparsable.
            return true;
        }

        private void AddLayoutButton_OnClick(object sender, RoutedEventArgs e)
        {
            saveGridLayoutViewModel.ModelInitialize();
            // Existing layout names are offered to the save dialog. Entries with a null
            // SettingName are left out.
            saveGridLayoutViewModel.LayoutNames = viewModel.GridLayouts.Where(l => l.SettingName != null)
                .Select(l => l.SettingName).ToList();
            saveGridLayoutViewModel.GridLayoutName = viewModel.SelectedGridLayout;

            // The full layout XML is captured now, at click time, and the dialog is handed to the
            // view model to show.
            var saveGridLayoutSimpleView = new SaveGridLayoutSimpleView(saveGridLayoutViewModel, viewModel,
                viewModel.SelectedGridLayout, GetCurrentGridLayout());
            viewModel.AddGridLayoutQuestion(saveGridLayoutSimpleView);
        }

        private void RemoveLayoutButton_OnClick(object sender, RoutedEventArgs e)
        {
            viewModel.RemoveGridLayoutRequest();
        }

        private void SetViewModel(SaveGridLayoutSimpleViewModel saveGridLayoutSimpleViewModel)
        {
            // The cast throws if DataContext holds another type. A null DataContext leaves
            // viewModel null, and InitializeViewModel then does nothing. This must run before
            // InitializeViewModel.
            viewModel = (LayoutManagerViewModel)DataContext;
            saveGridLayoutViewModel = saveGridLayoutSimpleViewModel;
        }

        private void InitializeViewModel()
        {
            if (viewModel is null) { return; }
            
            // The delegates are assigned before InitializeGridControlLayouts, so they are already
            // in place when that call runs.
            viewModel.GetCurrentGridLayout = GetCurrentGridLayout;
            viewModel.DoesLayoutsAreEqual = DoesLayoutAreEqual;
            viewModel.RestoreGridLayout = RestoreGridLayout;
            viewModel.InitializeGridControlLayouts(LayoutTypeName);
        }

        private string GetCurrentLayout()
        {
            var stringBuilder = new StringBuilder();

            foreach (var column in TreeListControlToApplyLayout.Columns)
            {
                if (column.Visible)
                {
                    stringBuilder.Append(column.ActualVisibleIndex);
                    stringBuilder.Append(column.FieldName);
                }

            }

            return stringBuilder.ToString();
        }

        private string ConvertStreamToString(MemoryStream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                // SaveLayoutToStream leaves the position at the end, so without this rewind
                // ReadToEnd would return an empty string.
                stream.Position = 0;
                return reader.ReadToEnd();
            }
        }

        private MemoryStream ConvertStringToStream(string text)
        {
            // The stream is encoded as UTF-8. The caller owns the stream and disposes it.
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        public void ClosingFrame()
        {
            var treeListControlToApplyLayout = TreeListControlToApplyLayout;
            if (treeListControlToApplyLayout is not null)
            {
                // Detaching here covers a tree that never raised Loaded after Initialize
                // subscribed.
                treeListControlToApplyLayout.Loaded -= TreeListControlToApplyLayout_AfterTreeListControlBinding;
            }

            if (viewModel is null)
            {
                TreeListControlToApplyLayout = null;
                return;
            }

            // The comparison must happen before the delegates are cleared below. Hidden controls,
            // which have no tree, never trigger a save.
            if(this.Visibility != Visibility.Hidden && DoesLayoutAreEqual() == false)
                viewModel.UpdateLayoutOnClosing();

            // Clearing the delegates drops the view model's references back to this control.
            viewModel.GetCurrentGridLayout = null;
            viewModel.DoesLayoutsAreEqual = null;
            viewModel.RestoreGridLayout = null;

            (viewModel as IClosingFrame)?.ClosingFrame();
            viewModel = null;
            // Clearing the property reruns the change callback, which may hide this control.
            TreeListControlToApplyLayout = null;
        }

        private void TreeListControlToApplyLayout_AfterTreeListControlBinding(object sender, RoutedEventArgs e)
        {
            var treeListControlToApplyLayout = TreeListControlToApplyLayout;
            if (treeListControlToApplyLayout is not null)
            {
                // Detaching ensures that later reloads of the tree don't wire the view model
                // again.
                treeListControlToApplyLayout.Loaded -= TreeListControlToApplyLayout_AfterTreeListControlBinding;
                InitializeViewModel();
            }
        }
    }
}
