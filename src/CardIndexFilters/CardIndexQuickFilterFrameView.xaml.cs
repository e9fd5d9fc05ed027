/*
 * Hosts a filter search component in a quick-filter frame. The constructor binds the frame to its
 * view model, and SetChild places the child control and passes its view model to the frame's view
 * model. Apply runs the frame's command and closes the host window, while Cancel only closes it.
 */
using Sage.PL.FK.Api.ViewLayer.ViewModel.CardIndexFilters;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Sage.PL.FK.Api.ViewLayer.CardIndexFilters;
/// <summary>
/// Interaction logic for CardIndexQuickFilterFrameView.xaml
/// </summary>
public partial class CardIndexQuickFilterFrameView: UserControl
{
    private readonly CardIndexQuickFilterFrameViewModel viewModel;

    public CardIndexQuickFilterFrameView(CardIndexQuickFilterFrameViewModel viewModel)
    {
        InitializeComponent();
        this.viewModel = viewModel;
        this.DataContext = viewModel;
    }

    public void SetChild(UserControl childControl, Sage.PL.FK.Api.Interfaces.CardIndex.IFilterSearchComponent childVm)
    {
        ContentUserControl.Content = childControl;
        ContentUserControl.DataContext = childVm;
        this.viewModel.FilterSearchComponentVm = childVm;
    }

    private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // The control must be inside a window, because GetWindow returns null otherwise and Close
        // would fail.
        this.viewModel.ApplyCommand.Execute(null);
        Window.GetWindow(this).Close();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        Window.GetWindow(this).Close();
    }
}
