using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels
{
    /// <summary>
    /// Model widoku drzewa obrotów kont
    /// </summary>
    public interface IAccountingTurnoversTreeViewModel
    {
        event EventHandler TreeListDataChanged;

        event EventHandler DataLoadingStarted;

        event EventHandler DataLoadingCompleted;

        event EventHandler BalancesChanged;

        string UniqueId { get; set; }

        List<AccountingTurnoversTreeRow> TreeListData { get; set; }

        bool ShowAutoFilterRow { get; set; }

        bool UseRowIndent { get; set; }

        void SetLayoutManager(object layoutManager);
    }

    /// <summary>
    /// Polecenia modelu widoku drzewa obrotów; poza interfejsem, bo parametr klawisza należy do WPF
    /// </summary>
    public static class AccountingTurnoversTreeViewModelExtensions
    {
        /// <summary>
        /// Polecenie przypisane do wciśniętego klawisza, <c>null</c> gdy żadne
        /// </summary>
        public static ICommand FindCommand(this IAccountingTurnoversTreeViewModel viewModel, KeyEventArgs e)
            => (viewModel as ViewModel.AccountingTurnoversTreeViewModel)?.FindCommand(e);
    }
}
