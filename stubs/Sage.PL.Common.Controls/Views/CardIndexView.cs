// Plain stand-in for the host's card index view and control (Sage.PL.Common.Controls.Views): they
// keep what they are handed; the control's grid reads the rows of the view model's source.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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
        /// Called by the host to link the focused row; no window opens this stand-in to link one.
        /// </summary>
        protected virtual void Server_UseLink()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Hands the card index's view model the parameters of its query.
        /// </summary>
        public void SetParams(Dictionary<string, object> parameters) => ((CardIndexViewModel)this.DataContext).SetParams(parameters);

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
            this.Grid.FilterChanged += (sender, e) => this.GridSubstituteFilter?.Invoke(this.Grid, new SubstituteFilterEventArgs(CriteriaOperator.Parse(this.Grid.FilterString)));
            this.CommandBindings.Add(new CommandBinding(CardIndexGridControlCommands.Refresh,
                (s, e) => this.viewModel?.OnQueryableDataChanged(false)));
        }

        private CardIndexViewModel viewModel;

        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public CardIndexGridControl Grid { get; } = new CardIndexGridControl();

        public bool UseExportDefaultNumericValueInsteadOfNull { get; set; }

        public bool ExportSelectedRowsOnly { get; set; }

        public bool AreThere7LayoutsColumns { get; set; }

        public bool IsMoveRowEnabled { get; set; }

        public bool ShowGridGroupPanelLikeInGridControl { get; set; }

        public bool EnableExportGridDataToExcelBySQL { get; set; }

        /// <summary>
        /// Raised when the grid's filter is replaced.
        /// </summary>
        public event EventHandler<SubstituteFilterEventArgs> GridSubstituteFilter;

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
                this.Loaded += (sender, e) => this.Grid.LoadCollection(source.Rows.Cast<object>());
            }
        }
    }
}
