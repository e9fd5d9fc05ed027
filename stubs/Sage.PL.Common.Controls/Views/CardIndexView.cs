// Plain stand-in for the host's card index view and control (Sage.PL.Common.Controls.Views): they
// keep what they are handed; the control's grid reads the rows of the view model's source.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Data;
using Sage.PL.Common.Controls.Commands;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.UserSettings;

namespace Sage.PL.Common.Controls.Views
{
    /// <summary>
    /// A card index window.
    /// </summary>
    public class CardIndexView : UserControl, IDisposable
    {
        private CardIndexControl cardIndexControl;

        public CardIndexView(CardIndexViewModel viewModel)
        {
            this.DataContext = viewModel;
        }

        public ICardIndexGrid CardIndexGrid => this.cardIndexControl?.Grid;

        /// <summary>
        /// The id of the focused row; 0 without one.
        /// </summary>
        public int CurrentRowId => this.cardIndexControl?.Grid.CurrentRowId ?? 0;

        /// <summary>
        /// The id of the row the window that opened the card index was handed to link.
        /// </summary>
        public int? LinkedRowId { get; private set; }

        /// <summary>
        /// Hands the focused row to the window that opened the card index to link it.
        /// </summary>
        protected virtual void Server_UseLink()
        {
            this.LinkedRowId = this.CurrentRowId;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected void Initialize(CardIndexControl control, IShowMessage showMessageService)
        {
            this.cardIndexControl = control;
        }

        /// <summary>
        /// Called by the host before the window closes.
        /// </summary>
        public virtual void ClosingFrame()
        {
        }
    }

    /// <summary>
    /// The card index inside a window: its grid over the view model's source.
    /// </summary>
    public class CardIndexControl : UserControl
    {
        public CardIndexControl()
        {
            this.Content = this.Grid;
            this.CommandBindings.Add(new CommandBinding(CardIndexGridControlCommands.Refresh,
                (s, e) => (this.viewModel?.Source as CardIndexQueryableSource)?.Reload(this.viewModel.FilterString)));
        }

        private CardIndexViewModel viewModel;

        /// <summary>
        /// Raised with the grid's filter before it is applied; a handler may replace it.
        /// </summary>
        public event EventHandler<SubstituteFilterEventArgs> GridSubstituteFilter;

        public bool EnableExportGridDataToExcelBySQL { get; set; }

        /// <summary>
        /// Applies the grid's filter, as a handler of <see cref="GridSubstituteFilter"/> left it.
        /// </summary>
        public void ApplyGridFilter(DevExpress.Data.Filtering.CriteriaOperator filter)
        {
            var args = new SubstituteFilterEventArgs(filter);
            this.GridSubstituteFilter?.Invoke(this.Grid, args);
            this.viewModel?.OnFilterStringChanged(args.Filter?.ToString());
        }

        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public CardIndexGridControl Grid { get; } = new CardIndexGridControl();

        public CardIndexClipboardCopier ClipboardCopier { get; private set; }

        public bool UseExportDefaultNumericValueInsteadOfNull { get; set; }

        public bool ExportSelectedRowsOnly { get; set; }

        public bool AreThere7LayoutsColumns { get; set; }

        public bool IsMoveRowEnabled { get; set; }

        public bool ShowGridGroupPanelLikeInGridControl { get; set; }

        public void Initialize(CardIndexViewModel viewModel, LayoutManagerViewModel layoutManagerViewModel, ISettingsService settingsService,
            ICardIndexIdentifiersRepository identifiersRepository, ICommonLayoutSettingsService layoutSettingsService, IShellNavigator shellNavigator,
            ResourceDictionary dataTemplates, IShowMessage messageService, IUserSettingsService userSettingsService = null,
            ICardLastViewedRepository cardLastViewedRepository = null, ISearchColumnFilter searchColumnFilter = null,
            CardIndexClipboardCopier cardIndexClipboardCopier = null)
        {
            this.viewModel = viewModel;
            viewModel.SelectionViewModel = this.Grid;
            this.Resources.MergedDictionaries.Add(dataTemplates);
            this.Grid.QueryableSource = viewModel.Source;
            if (viewModel.Source is CardIndexQueryableSource source)
            {
                source.Reloaded += (sender, e) => this.Grid.LoadCollection(source.Rows.Cast<object>());
            }
            this.ClipboardCopier = cardIndexClipboardCopier;
        }
    }
}
