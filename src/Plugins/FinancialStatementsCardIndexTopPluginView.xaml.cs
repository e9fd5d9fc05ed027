/*
 * Code-behind for a plugin user control whose constructor only loads its XAML-defined content,
 * adding no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;
using Sage.PL.FK.Api.ViewLayer.ViewModel.Plugins;

namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Interaction logic for FinancialStatementsCardIndexTopPluginView.xaml
    /// </summary>
    public partial class FinancialStatementsCardIndexTopPluginView : UserControl
    {
        public FinancialStatementsCardIndexTopPluginView()
        {
            InitializeComponent();
        }
    }
}
