/*
 * Opens the OSS procedure data viewer in a separate, non-modal, maximized WPF window. The view
 * model comes from the container and the view is built around it. Only then are the data, period
 * and year set on the model.
 */
using System.Collections.Generic;
using System.Windows;
using Prism.Ioc;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Sage.PL.FK.Api.ViewLayer.Views;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okna procedury OSS
    /// </summary>
    public class OssProcedureUIService : IOssProcedureUIService
    {
        private readonly IContainerProvider container;

        public OssProcedureUIService(IContainerProvider container)
        {
            this.container = container;
        }

        /// <summary>
        /// Arkusz powstaje w widoku, który przy zmianie kontekstu modelu buduje go z danych
        /// </summary>
        public void ShowOSSDataProcedureViewer(IEnumerable<OSSDetailedDataDTO> data, short period, short year)
        {
            var viewModel = this.container.Resolve<OssProcedureDataViewModel>();
            // The view exists before the context is set, so it is already attached when the
            // model's context changes.
            var view = new OssProcedureDataView(viewModel);
            viewModel.SetOssProcedureDataContext(data, period, year);
            // Show rather than ShowDialog, so the call returns at once. Owner is null when there
            // is no current Application.
            new Window
            {
                Title = "Procedura OSS - dane do VIU-DO",
                Content = view,
                WindowState = WindowState.Maximized,
                Owner = Application.Current?.MainWindow
            }.Show();
        }
    }
}
