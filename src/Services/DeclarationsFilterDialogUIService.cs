using System.Windows;
using Prism.Ioc;
using Sage.PL.FK.Api.ViewLayer.CardIndexFilters;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.ViewModels.Dialogs;
using Sage.PL.FK.Api.ViewLayer.Views.Dialogs;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Okno szybkiego filtra okresu kartoteki deklaracji: ramka filtra z wyborem roku
    /// </summary>
    public class DeclarationsFilterDialogUIService : IDeclarationsFilterDialogUIService
    {
        private readonly IContainerProvider container;

        public DeclarationsFilterDialogUIService(IContainerProvider container)
        {
            this.container = container;
        }

        public void ShowCardIndexQuickPeriodFilterDialog()
        {
            var frame = this.container.Resolve<CardIndexQuickFilterFrameView>();
            frame.SetChild(this.container.Resolve<DeclarationsChoosePeriodView>(), this.container.Resolve<DeclarationsChoosePeriodViewModel>());
            new Window
            {
                Title = "Okres",
                Content = frame,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current?.MainWindow
            }.ShowDialog();
        }
    }
}
