/*
 * Lists EDP entries in a card-index grid and adjusts the grid filter before it is applied. The
 * constructor wires the grid control to the view model and layout services and subscribes to the
 * grid's substitute-filter event, which Dispose later removes. Each time the grid builds a filter,
 * VerifyFilter walks a clone of the criteria tree and moves every PeriodDate date bound to a month
 * boundary inside the provider's Minimum..Maximium range. The CnCode search terms are then
 * rewritten without hyphens. Keyboard shortcuts run the entry commands through ExecuteCommand,
 * which hands each command the grid, the current row id, the view and the control.
 */
using System;
using System.Windows;
using System.Windows.Input;

using DevExpress.Data;
using DevExpress.Data.Async.Helpers;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Grid;
using Microsoft.Extensions.Logging.Abstractions;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.DTO;
using Sage.PL.App.Interfaces.Lists;
using Sage.PL.Common.Application.ViewModels;
using Sage.PL.Common.Application.ViewModels.CardIndex;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Controls.Views;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Commands;
using Sage.PL.FK.Api.ViewLayer.ViewModel;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for EDPEntriesCardIndexView.xaml
    /// </summary>
    public partial class EDPEntriesCardIndexView : CardIndexView
    {
        private IDateTimeProvider dateTimeProvider;

        /// <summary>
        /// Every dependency comes from the caller; only the date provider is kept, and the rest are
        /// passed on to the base view and the grid control.
        /// </summary>
        public EDPEntriesCardIndexView(EDPEntriesCardIndexViewModel viewModel, LayoutManagerViewModel layoutManagerViewModel, ISettingsService settingsService, ICardIndexIdentifiersRepository identifiersRepository, ICommonLayoutSettingsService layoutSettingsService, IShellNavigator shellNavigator, IShowMessage showMessageService, IUserSettingsService userSettingsService, ISearchColumnFilter searchColumnFilter, IDateTimeProvider dateTimeProvider)
            : base(viewModel)
        {
            // VerifyFilter reads Minimum, Maximium and Now from this provider, so it is stored
            // before any filter event can fire.
            this.dateTimeProvider = dateTimeProvider;
            InitializeComponent();

            // The base view is given the grid control and the message service before the control
            // itself is configured.
            Initialize(
                CardIndexControl,
                showMessageService);

            layoutManagerViewModel.IsFilterToggleSwitchVisible = true;

            CardIndexControl.EnableExportGridDataToExcelBySQL = true;
            // SQL-side Excel export is switched on before Initialize runs, and the side-bar
            // templates are loaded from the shared controls assembly through an absolute pack URI.
            CardIndexControl.Initialize(viewModel, layoutManagerViewModel, settingsService, identifiersRepository, layoutSettingsService, shellNavigator, new ResourceDictionary() { Source = new Uri("pack://application:,,,/Sage.PL.Common.Controls;component/DataTemplates/SideBarsDataTemplates.xaml", UriKind.Absolute) }, showMessageService, userSettingsService, searchColumnFilter:searchColumnFilter);
            // Every grid filter change now passes through the handler below; Dispose removes this
            // subscription.
            CardIndexControl.GridSubstituteFilter += CardIndexControl_GridSubstituteFilter;
        }

        /// <summary>
        /// Gets the current card item selected by keyboard or mouse click.
        /// </summary>
        /// <value>The current card item.</value>
        public EDPEntryCardIndexDTO CurrentItem => CardIndexControl.Grid.CurrentRow is ReadonlyThreadSafeProxyForObjectFromAnotherThread proxy ? proxy.OriginalRow as EDPEntryCardIndexDTO : null;

        /// <summary>
        /// An empty filter is left as it is; otherwise the dates are clamped first and the result
        /// is written to FilterString. Only when the table view has search text are the CnCode
        /// terms rewritten and the filter parsed again.
        /// </summary>
        private void CardIndexControl_GridSubstituteFilter(object sender, SubstituteFilterEventArgs e)
        {
            if (e.Filter == null) return;

			VerifyFilter(e);

			var gridControl = sender as CardIndexGridControl;
            gridControl.FilterString = e.Filter.ToString();

            var searchString = (gridControl.View as TableView)?.SearchString;
            // With no search text, e.Filter keeps the date-adjusted tree from VerifyFilter and is
            // not reparsed.
            if (string.IsNullOrWhiteSpace(searchString)) return;

            var filterString = e.Filter.ToString();
            // The search text is split on single spaces. For a part such as 12-34, the text
            // Contains([CnCode], '12-34') becomes Contains([CnCode], '1234'). Parts that have no
            // matching Contains clause leave the string unchanged.
            foreach (var searchPart in searchString.Split(' '))
            {
                var searchPartWithoutSigns = searchPart.Replace("-", string.Empty);
                filterString = filterString.Replace($"Contains([CnCode], '{searchPart}')", $"Contains([CnCode], '{searchPartWithoutSigns}')");
            }

            // The rewritten text replaces the filter that the grid applies, and the selection is
            // cleared because the visible rows may change.
            e.Filter = CriteriaOperator.Parse(filterString);
            gridControl.ClearSelection();
        }

        private void EDPEntriesCardIndexView_Loaded(object sender, RoutedEventArgs e)
        {
            // When the view loads, the host's information message is hidden, with 0 passed as the
            // command parameter.
            CommonHostControl.HideInfoMessageCommand.Execute(0, sender as System.Windows.Controls.Control);
        }

		/// <summary>
		/// The filter tree is walked breadth-first with a queue. e.Filter serves as the current
		/// node while the loop runs, and it is set back to the cloned root at the end. Every change
		/// is made on the clone. Operator nodes enqueue their children. Property and value leaves
		/// match no case and are dropped.
		/// </summary>
		private void VerifyFilter(SubstituteFilterEventArgs e)
		{
			var queue = new System.Collections.Generic.Queue<CriteriaOperator>(32);
			var criteriaOperator = CriteriaOperator.Clone(e.Filter);
			queue.Enqueue(criteriaOperator);

			// Set by a >= bound. A later > bound reads it, so its effect depends on the >= node
			// being dequeued first in breadth-first order.
			DateTime? periodDateStartDatePicked = null;
			while (0 < queue.Count)
			{
				e.Filter = queue.Dequeue();
				switch (e.Filter)
				{
					case GroupOperator groupOperator: groupOperator.Operands.ForEach(it => queue.Enqueue(it)); break;
					case FunctionOperator functionOperator: functionOperator.Operands.ForEach(it => queue.Enqueue(it)); break;
					case BinaryOperator binaryOperator:
						{
							// Only comparisons whose left side is the PeriodDate property and
							// whose right side is a DateTime constant are changed.
							if ((binaryOperator.LeftOperand as OperandProperty)?.PropertyName.Equals("PeriodDate") ?? false)
							{
								switch (binaryOperator.OperatorType)
								{
									// Upper bounds move to 23:59:59 on the last day of their
									// month, so a day in February of a non-leap year becomes the
									// 28th. Values above Maximium use Maximium's month end. Values
									// below Minimum become Minimum itself.
									case BinaryOperatorType.LessOrEqual:
									case BinaryOperatorType.Less:
										if (((binaryOperator.RightOperand as OperandValue)?.Value is DateTime time))
										{
											if (time > dateTimeProvider.Maximium)
												time = new DateTime(dateTimeProvider.Maximium.Year, dateTimeProvider.Maximium.Month, DateTime.DaysInMonth(dateTimeProvider.Maximium.Year, dateTimeProvider.Maximium.Month), 23, 59, 59);
											else if (time < dateTimeProvider.Minimum)
												time = dateTimeProvider.Minimum;
											else
												time = new DateTime(time.Year, time.Month, DateTime.DaysInMonth(time.Year, time.Month), 23, 59, 59);

											(binaryOperator.RightOperand as OperandValue).Value = time;
										}
										break;
									// Lower bounds move to the first of their month at midnight,
									// or to the first of Maximium's month, or to Minimum.
									case BinaryOperatorType.GreaterOrEqual:
										if (((binaryOperator.RightOperand as OperandValue)?.Value is DateTime startDate))
										{
											periodDateStartDatePicked = new DateTime(startDate.Year, startDate.Month, 1, 0, 0, 0);
											// This holds only for a date in January of year 1. The
											// start is then replaced with the first day of the
											// provider's current month.
											if (periodDateStartDatePicked == DateTime.MinValue)
											{
												startDate = new DateTime(dateTimeProvider.Now.Year, dateTimeProvider.Now.Month, 1, 0, 0, 0);
											}
											else if (startDate > dateTimeProvider.Maximium)
												startDate = new DateTime(dateTimeProvider.Maximium.Year, dateTimeProvider.Maximium.Month, 1, 0, 0, 0);
											else if (startDate < dateTimeProvider.Minimum)
												startDate = dateTimeProvider.Minimum;
											else
												startDate = new DateTime(startDate.Year, startDate.Month, 1, 0, 0, 0);

											(binaryOperator.RightOperand as OperandValue).Value = startDate;
										}
										break;
									// Values above Maximium go to Maximium's month end, and values
									// below Minimum go to the first of Minimum's month. With no >=
									// bound seen earlier, the value goes to the first of its own
									// month. After a >= bound, one second is subtracted so that a
									// boundary instant still matches. That step is skipped within
									// one second of Minimum.
									case BinaryOperatorType.Greater:
										if (((binaryOperator.RightOperand as OperandValue)?.Value is DateTime greaterEndDate))
										{
											if (greaterEndDate > dateTimeProvider.Maximium)
                                                greaterEndDate = new DateTime(dateTimeProvider.Maximium.Year, dateTimeProvider.Maximium.Month, DateTime.DaysInMonth(dateTimeProvider.Maximium.Year, dateTimeProvider.Maximium.Month), 23, 59, 59);
											else if (greaterEndDate < dateTimeProvider.Minimum)
												greaterEndDate = new DateTime(dateTimeProvider.Minimum.Year, dateTimeProvider.Minimum.Month, 1, 0, 0, 0);
											else if (periodDateStartDatePicked == null)
												greaterEndDate = new DateTime(greaterEndDate.Year, greaterEndDate.Month, 1, 0, 0, 0);
											else
												greaterEndDate = (greaterEndDate < dateTimeProvider.Minimum.AddSeconds(1)) ? new DateTime(dateTimeProvider.Minimum.Year, dateTimeProvider.Minimum.Month, 1, 0, 0, 0) : greaterEndDate.AddSeconds(-1);

											(binaryOperator.RightOperand as OperandValue).Value = greaterEndDate;
										}
										break;
									// An equality test on PeriodDate is set to its month's last
									// second. A date below Minimum gets 23:59:59 on the first day
									// of Minimum's month.
									case BinaryOperatorType.Equal:
										if (((binaryOperator.RightOperand as OperandValue)?.Value is DateTime time2))
										{
											if (time2 > dateTimeProvider.Maximium)
												time2 = new DateTime(dateTimeProvider.Maximium.Year, dateTimeProvider.Maximium.Month, DateTime.DaysInMonth(dateTimeProvider.Maximium.Year, dateTimeProvider.Maximium.Month), 23, 59, 59);
											else if (time2 < dateTimeProvider.Minimum)
												time2 = new DateTime(dateTimeProvider.Minimum.Year, dateTimeProvider.Minimum.Month, 1, 23, 59, 59);
											else
												time2 = new DateTime(time2.Year, time2.Month, DateTime.DaysInMonth(time2.Year, time2.Month), 23, 59, 59);

											(binaryOperator.RightOperand as OperandValue).Value = time2;
										}
										break;
								}
							}

							// Both operands are enqueued even after an edit, so nested operators
							// on either side are still visited.
							queue.Enqueue(binaryOperator.LeftOperand);
							queue.Enqueue(binaryOperator.RightOperand);
						}
						break;
					case UnaryOperator unaryOperator: queue.Enqueue(unaryOperator.Operand); break;
					case BetweenOperator betweenOperator:
						queue.Enqueue(betweenOperator.TestExpression);
						queue.Enqueue(betweenOperator.BeginExpression);
						queue.Enqueue(betweenOperator.EndExpression);
						break;
					case InOperator inOperator:
						queue.Enqueue(inOperator.LeftOperand);
						inOperator.Operands.ForEach(ioo => queue.Enqueue(ioo));
						break;
				}
			}

			// The traversal left e.Filter on the last node dequeued, so the cloned root is
			// restored here.
			e.Filter = criteriaOperator;
		}

        /// <summary>
        /// The command runs only if CanExecute accepts these sources; otherwise nothing happens.
        /// </summary>
        private void ExecuteCommand(System.Windows.Input.ICommand command)
        {
            CardIndexCommandParam commandParams = new CardIndexCommandParam();
            commandParams.AddSources(new System.Collections.Generic.List<object>() { CardIndexControl.Grid, CardIndexControl.Grid.CurrentRowId, this, CardIndexControl });

            if (command.CanExecute(commandParams))
            {
                command.Execute(commandParams);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        ExecuteCommand(EDPEntriesUICommands.EditDetails);
                        e.Handled = true;
                    }
                    break;
                case Key.Delete:
                    {
                        // Delete is marked handled even when no row is current (id not above 0),
                        // so the grid never receives the key.
                        if (CardIndexControl.Grid.CurrentRowId > 0)
                            ExecuteCommand(EDPEntriesUICommands.DeleteRecord);

                        e.Handled = true;
                    }
                    break;

                case Key.F5:
                    {
                        ExecuteCommand(Common.Controls.Commands.CardIndexGridControlCommands.Refresh);
                        e.Handled = true;
                    }
                    break;

                default:
                    {
                        // An exact match is required, so Ctrl+Shift or Ctrl+Alt combinations fall
                        // through to the base handling.
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            switch (e.Key)
                            {
                                case Key.N:
                                    {
                                        ExecuteCommand(EDPEntriesUICommands.AddNewRecord);
                                        e.Handled = true;
                                    }
                                    break;
                                case Key.P:
                                    {
                                        ExecuteCommand(EDPEntriesUICommands.PrintRecords);
                                        e.Handled = true;
                                    }
                                    break;
                                case Key.E:
                                    {
                                        ExecuteCommand(EDPEntriesUICommands.Export);
                                        e.Handled = true;
                                    }
                                    break;
                                case Key.K:
                                    {
                                        ExecuteCommand(EDPEntriesUICommands.CopyRecord);
                                        e.Handled = true;
                                    }
                                    break;
                                default:
                                    {
                                        base.OnPreviewKeyDown(e);
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            base.OnPreviewKeyDown(e);
                        }
                    }
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // This handler was attached in the constructor, and removing it stops the grid
                    // from calling back into a disposed view.
                    CardIndexControl.GridSubstituteFilter -= CardIndexControl_GridSubstituteFilter;
                }

                base.Dispose(disposing);
            }
            catch
            {
                throw;
            }
        }
    }
}
