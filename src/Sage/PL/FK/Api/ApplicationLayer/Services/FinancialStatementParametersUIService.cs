/*
 * Shows the financial-statement parameters form as a modal window. The view comes from the Prism
 * container, its view model is given the parameters, and the call blocks until the window closes.
 */
using System.Windows;
using Prism.Ioc;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.Views;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// Okno parametrów sprawozdań finansowych (widok FinancialStatementsParametersView)
    /// </summary>
    public class FinancialStatementParametersUIService : IFinancialStatementParametersUIService
    {
        private readonly IContainerProvider container;

        public FinancialStatementParametersUIService(IContainerProvider container)
        {
            this.container = container;
        }

        public void ShowParametersWindow(FinancialStatementsParameters parameters)
        {
            // A new view is resolved on every call, and SetParameters runs before ShowDialog so
            // the form opens already filled.
            var view = this.container.Resolve<FinancialStatementsParametersView>();
            view.FinancialStatementsParametersViewModel.SetParameters(parameters);
            new Window
            {
                // With no current Application the owner is null, and CenterOwner then has no
                // window to centre on.
                Title = "Parametry sprawozdań finansowych",
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current?.MainWindow
            }.ShowDialog();
        }
    }
}
