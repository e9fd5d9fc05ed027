// Stand-in for the host's "save layout" dialog (Sage.PL.Common.Controls.Views; kept beside the layout manager it
// calls): nothing is shown; the host accepts it, and it stores the current layout under the chosen name.
using Sage.PL.Common.Application.ViewModels;

namespace Sage.PL.Common.Controls.Views
{
    public class SaveGridLayoutSimpleView
    {
        private readonly SaveGridLayoutSimpleViewModel saveViewModel;
        private readonly LayoutManagerViewModel layoutManager;
        private readonly string layout;

        public SaveGridLayoutSimpleView(SaveGridLayoutSimpleViewModel saveViewModel, LayoutManagerViewModel layoutManager, string selectedLayoutName, string layout)
        {
            this.saveViewModel = saveViewModel;
            this.layoutManager = layoutManager;
            this.layout = layout;
            this.saveViewModel.GridLayoutName = this.saveViewModel.GridLayoutName ?? selectedLayoutName ?? "Układ " + (this.saveViewModel.LayoutNames.Count + 1);
        }

        /// <summary>
        /// The user accepts the dialog: the layout is added (or replaced) under the chosen name.
        /// </summary>
        public void Accept()
        {
            this.layoutManager.AddGridLayout(this.saveViewModel.GridLayoutName, this.layout);
            this.layoutManager.SelectedGridLayout = this.saveViewModel.GridLayoutName;
        }
    }
}
