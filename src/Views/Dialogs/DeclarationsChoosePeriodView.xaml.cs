/*
 * Code-behind for a period-choosing dialog view that, once loaded, stops its host window from
 * being resized.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sage.PL.FK.Api.ViewLayer.Views.Dialogs
{
    /// <summary>
    /// Logika interakcji dla klasy DeclarationsChoosePeriodView.xaml
    /// </summary>
    public partial class DeclarationsChoosePeriodView : UserControl
    {
        public DeclarationsChoosePeriodView()
        {
            InitializeComponent();
            // Deferred to Loaded because the host window is only reachable once the control is
            // placed in it.
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.ResizeMode = ResizeMode.NoResize;
        }
    }
}
