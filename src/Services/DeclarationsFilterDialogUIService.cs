/*
 * Opens the declarations card index period filter as a modal dialog. A frame view receives the
 * period-choice view and its view model as its child, then the shell navigator shows the frame
 * titled "Okres". The frame, the child view and the view model are all resolved from the container
 * on each call.
 */
using Prism.Ioc;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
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
        private readonly IShellNavigator shellNavigator;

        public DeclarationsFilterDialogUIService(IContainerProvider container, IShellNavigator shellNavigator)
        {
            this.container = container;
            this.shellNavigator = shellNavigator;
        }

        public void ShowCardIndexQuickPeriodFilterDialog()
        {
            var frame = this.container.Resolve<CardIndexQuickFilterFrameView>();
            // The child view and its view model are paired in the frame before ShowDialog, so the
            // dialog opens with its content in place.
            frame.SetChild(this.container.Resolve<DeclarationsChoosePeriodView>(), this.container.Resolve<DeclarationsChoosePeriodViewModel>());
            this.shellNavigator.ShowDialog(frame, "Okres", WindowLayoutType.Optimal);
        }
    }
}
