/*
 * Tests the financial statements against a company with a balance sheet arrangement and a profit
 * and loss arrangement. The statement engine is called through the card index's private loading
 * method, with the current year and the number of months up to the posting date. The tests check
 * the tree of lines, the amounts per column and the columns generated for months, quarters or the
 * year. Further tests cover the parameters dialog publishing ParametersChangedEvent, the top
 * plug-in's commands and display mode, and the card index filling and storing the cells of the
 * DevExpress tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using Prism.Ioc;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Enums;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;
using Xunit;

namespace Sage.PL.FK.Api.ViewLayer.Tests.FinancialStatements
{
    /// <summary>
    /// The financial statements: parameters, the statement computed by the engine, the top plug-in and the tree's cells.
    /// </summary>
    public class FinancialStatementsTests
    {
        /// <summary>
        /// Balance sheet: receivables 201 (of which 201-2) as assets, costs 401 as liabilities; a profit and loss statement of 201.
        /// </summary>
        private static CompanyData Data(DateTime? postingDate = null)
        {
            // The posting date sets how many months are loaded; the default date gives five
            // columns, January to May.
            var data = TestHost.Data(postingDate);
            data.AccountingArrangements = new List<AccountingArrangement>
            {
                new AccountingArrangement
                {
                    // A line without a symbol is the root of its side. PozABC, PozIVX and PozWTym
                    // place a line under its parent, so "w tym 201-2" sits below "Należności".
                    Name = "Bilans", Type = AccountingArrangementType.balance, Lines = new List<FinancialStatementLine>
                    {
                        new FinancialStatementLine { Side = _BRWStrona.brwsAktywa, Description = "Aktywa razem" },
                        new FinancialStatementLine { Side = _BRWStrona.brwsAktywa, Symbol = "A", Description = "Należności", PozABC = 1, Accounts = { "201" } },
                        new FinancialStatementLine { Side = _BRWStrona.brwsAktywa, Symbol = "-", Description = "w tym 201-2", PozABC = 1, PozIVX = 1, PozWTym = 1, Accounts = { "201-2" } },
                        new FinancialStatementLine { Side = _BRWStrona.brwsPasywa, Description = "Pasywa razem" },
                        new FinancialStatementLine { Side = _BRWStrona.brwsPasywa, Symbol = "A", Description = "Koszty", PozABC = 1, Accounts = { "401" } }
                    }
                },
                new AccountingArrangement
                {
                    Name = "RZiS", Type = AccountingArrangementType.profitAndLoss, Lines = new List<FinancialStatementLine>
                    {
                        new FinancialStatementLine { Side = _BRWStrona.brwsStraty, Description = "Rachunek zysków i strat" },
                        new FinancialStatementLine { Side = _BRWStrona.brwsStraty, Symbol = "A", Description = "Przychody", PozABC = 1 },
                        new FinancialStatementLine { Side = _BRWStrona.brwsStraty, Symbol = "I", Description = "Sprzedaż", PozABC = 1, PozIVX = 1, Accounts = { "201" }, CreditBalance = true }
                    }
                }
            };
            return data;
        }

        /// <summary>
        /// The statement as the view model loads it; its caller (LoadDataInternal) hands the items to the WPF dispatcher, which Mono lacks.
        /// </summary>
        private static ObservableCollection<FinancialStatementTreeItem> Load(IContainerProvider host, FinancialStatementsCardIndexViewModel viewModel, FinancialStatementsParameters parameters)
        {
            // The parameters must be set first, because the loading method reads them from the
            // view model.
            viewModel.FinancialStatementsParameters = parameters;
            var items = new ObservableCollection<FinancialStatementTreeItem>();
            var year = host.Resolve<IPeriodRepository>().ReadCurrentFinancialYear();
            int months = host.Resolve<IDateProvider>().GetCurrentPostingDate().Month;
            // The method is found by name through reflection. Renaming it or changing its
            // parameters makes GetMethod return null, and the test then fails with a
            // NullReferenceException.
            typeof(FinancialStatementsCardIndexViewModel).GetMethod("LoadFinancialStatement", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(viewModel, new object[] { items, year, months });
            return items;
        }

        /// <summary>
        /// Only the arrangement's name and type are filled; a name that is not among the
        /// arrangements is refused on save.
        /// </summary>
        private static FinancialStatementsParameters Parameters(string name, AccountingArrangementType type, bool month = false, bool quarter = false, bool year = false, bool buffer = false)
            => new FinancialStatementsParameters { AccountingArrangement = new AccountingArrangementDTO { Name = name, Type = type }, CalculateEndOfMonth = month, CalculateEndOfQuarter = quarter, CalculateEndOfYear = year, WithBuffer = buffer };

        [Fact]
        public void TheBalanceSheetShowsAssetsThenLiabilitiesWithAnAmountPerMonthAndAColumnPerPeriod()
        {
            var host = TestHost.Start(Data());
            var viewModel = host.Resolve<FinancialStatementsCardIndexViewModel>();

            var items = Load(host, viewModel, Parameters("Bilans", AccountingArrangementType.balance, month: true));
            Assert.Equal(new[] { "Aktywa razem", "Pasywa razem" }, items.Select(i => i.Name));
            Assert.Equal((_BRWStrona.brwsAktywa, _BRWStrona.brwsPasywa), (items[0].BRWStrona, items[1].BRWStrona));
            Assert.Equal(new[] { "A Należności" }, items[0].Children.Select(i => i.Name));
            Assert.Equal("* - w tym 201-2", items[0].Children[0].Children.Single().Name);
            // 201: opening 6, +100 in January, +20 in February, +20 in March (the buffered -8 left out); of which 201-2 is not added to the total
            Assert.Equal(new[] { 106m, 126m, 146m, 146m, 146m }, items[0].Amounts);
            Assert.Equal(new[] { -4m, 46m, 66m, 66m, 66m }, items[0].Children[0].Children[0].Amounts);
            // The liabilities root takes its amounts from 401 alone.
            Assert.Equal(new[] { 0m, 0m, 0m, 70m, 70m }, items[1].Amounts);

            viewModel.GenerateColumns();
            // There is one column per loaded month, with field names Amount0 to Amount4.
            Assert.Equal(new[] { "Styczeń 2025", "Luty 2025", "Marzec 2025", "Kwiecień 2025", "Maj 2025" }, viewModel.Columns.Select(c => c.Header));
            Assert.Equal("Amount4", viewModel.Columns.Last().FieldName);

            // With the buffer included, the buffered -8 counts at the end of the first quarter:
            // 146 - 8 = 138.
            Assert.Equal(138m, Load(host, viewModel, Parameters("Bilans", AccountingArrangementType.balance, quarter: true, buffer: true))[0].Amounts[0]);
            viewModel.GenerateColumns();
            // A May posting date reaches into the second quarter, so two quarter columns are made.
            Assert.Equal(new[] { "Kwartał I 2025", "Kwartał II 2025" }, viewModel.Columns.Select(c => c.Header));
        }

        [Fact]
        public void InPeriodsAPeriodShowsItsOwnChangeAndTheYearColumnEndsWithTheLastMonth()
        {
            // A posting date of 31 December loads twelve months, so all four quarters exist.
            var host = TestHost.Start(Data(new DateTime(2025, 12, 31)));
            // The mode is chosen before the card index opens: a change reloads the statement through the WPF dispatcher
            ((IContainerRegistry)host).RegisterInstance(new FinancialStatementsCardIndexTopPluginViewModel(host.Resolve<Prism.Events.IEventAggregator>()) { SelectedDisplayMode = FinancialStatementsDisplayMode.InPeriods });
            var viewModel = host.Resolve<FinancialStatementsCardIndexViewModel>();

            var items = Load(host, viewModel, Parameters("RZiS", AccountingArrangementType.profitAndLoss, quarter: true));
            // No root line in a profit and loss statement; sales are the credit balance of 201
            Assert.Equal(new[] { "A Przychody" }, items.Select(i => i.Name));
            // Shown in periods, the first quarter holds the whole change of -146, and the later
            // quarters have no change of their own.
            Assert.Equal(new[] { -146m, 0m, 0m, 0m }, items[0].Children.Single().Amounts.Take(4));

            // The year column is the credit balance at the last month, again -146.
            Assert.Equal(-146m, Load(host, viewModel, Parameters("RZiS", AccountingArrangementType.profitAndLoss, year: true))[0].Amounts[0]);
        }

        [Fact]
        public void TheParametersOfferTheArrangementsAndPublishTheChosenOneOrReportAnError()
        {
            var host = TestHost.Start(Data());
            var viewModel = host.Resolve<FinancialStatementsParametersViewModel>();
            // Both arrangements are offered, and the first is selected by default.
            Assert.Equal(new[] { "Bilans", "RZiS" }, viewModel.AccountingArrangementsSource.Select(a => a.Name));
            Assert.Equal("Bilans", viewModel.SelectedArrangement.Name);

            viewModel.SetParameters(Parameters("RZiS", AccountingArrangementType.profitAndLoss, year: true, buffer: true));
            // Flags that are not set in the parameters, such as CalculateEndOfMonth here, come
            // back false.
            Assert.Equal(("RZiS", false, true, true), (viewModel.SelectedArrangement.Name, viewModel.CalculateEndOfMonth, viewModel.CalculateEndOfYear, viewModel.WithBuffer));

            var published = host.Published<ParametersChangedEvent<FinancialStatementsParameters>>();
            bool? closed = null;
            viewModel.CloseDialogAction = result => closed = result;
            viewModel.SaveCommand.Execute(null);
            // A valid save publishes exactly one event and closes the dialog with true.
            Assert.Equal(("RZiS", true, true), (published.Single().Parameters.AccountingArrangement.Name, published.Single().Parameters.CalculateEndOfYear, closed));

            MessageEventArgs error = null;
            viewModel.ErrorOccurred += (s, e) => error = e;
            viewModel.SetParameters(Parameters("Brak", AccountingArrangementType.balance));
            viewModel.SaveCommand.Execute(null);
            // A save with an unknown arrangement publishes nothing and reports the message through
            // ErrorOccurred instead.
            Assert.Single(published);
            Assert.Equal("Należy wybrać przynajmniej jeden układ dla sprawozdania finansowego.", error.MessageList.Single().Message);
        }

        [Fact]
        public void TheTopPluginsCommandsAskForParametersAndExportAndItsModeReportsAChange()
        {
            var host = TestHost.Start(Data());
            var plugin = host.Resolve<FinancialStatementsCardIndexTopPluginViewModel>();
            int asked = 0, modeChanges = 0;
            plugin.OpenParametersRequested += (s, e) => asked++;
            plugin.DataDisplayModeChanged += (s, e) => modeChanges++;
            var actions = host.Published<FinancialStatementAction>();

            // Toolbar command 0 asks for the parameters dialog and command 2 publishes
            // ExportToExcel.
            plugin.MenuToolbarCommands[0].Execute(null);
            plugin.MenuToolbarCommands[2].Execute(null);
            plugin.SelectedDisplayMode = FinancialStatementsDisplayMode.InPeriods;
            // Setting the mode it already has raises no second change, so modeChanges stays 1.
            plugin.SelectedDisplayMode = FinancialStatementsDisplayMode.InPeriods;

            Assert.Equal((1, FinancialStatementAction.ExportToExcel, 1), (asked, actions.Single(), modeChanges));
            plugin.SetParametersToTopMenu("Bilans", true, "kwartał");
            // A true buffer flag is shown as "tak", and setting the texts marks the parameters as
            // set.
            Assert.Equal(("Bilans", "tak", "kwartał", true), (plugin.SelectedStatementsText, plugin.WithBufferText, plugin.CalculationPeriodText, plugin.AreParametersSet));
        }

        [Fact]
        public void TheTreeCellsShowTheNameAndTheAmountOfTheColumnsPeriod()
        {
            var viewModel = TestHost.Start(Data()).Resolve<FinancialStatementsCardIndexViewModel>();
            var node = new TreeListNode { Content = new FinancialStatementTreeItem { Name = "Aktywa razem", Amounts = new[] { 1m, 2m } } };
            // Builds get-data arguments for one column of the node and returns the value the view
            // model puts in them.
            object Cell(string field)
            {
                var e = new TreeListUnboundColumnDataEventArgs(node, new ColumnBase { FieldName = field }, true);
                viewModel.HandleColumnData(e);
                return e.Value;
            }

            // A set-data call with "7" stores 7 as Amounts[0] of the node's item.
            viewModel.HandleColumnData(new TreeListUnboundColumnDataEventArgs(node, new ColumnBase { FieldName = "Amount0" }, false, "7"));
            // Name reads the item's name and AmountN reads Amounts[N]; Amount5 lies past the two
            // amounts and reads as 0.
            Assert.Equal(("Aktywa razem", 7m, 2m, 0m), (Cell("Name"), Cell("Amount0"), Cell("Amount1"), Cell("Amount5")));
        }
    }
}
