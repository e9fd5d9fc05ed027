/*
 * Code-behind for a WPF user control with a currency look-up editor. When its edit value changes
 * while the selection is empty, the handler adds that value to the selection and moves
 * SelectedIndex to the matching currency.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Interaction logic for AccountingTurnoversCardIndexTopPluginView.xaml
    /// </summary>
    public partial class AccountingTurnoversCardIndexTopPluginView : UserControl
    {
        public AccountingTurnoversCardIndexTopPluginView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// SelectedItems must be an ObservableCollection&lt;object&gt; and ItemsSource a
        /// List&lt;Currency&gt;, or the casts throw. Matching is by Shortcut, so the first item
        /// with an equal Shortcut is selected.
        /// </summary>
        private void CurrecyLookUpEdit_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (((System.Collections.ObjectModel.ObservableCollection<object>)((LookUpEditBase)sender).SelectedItems).Count() == 0)
            {
                ((System.Collections.ObjectModel.ObservableCollection<object>)((LookUpEditBase)sender).SelectedItems).Add((((LookUpEditBase)sender).EditValue) as object);

                Currency pln = (Currency)((LookUpEditBase)sender).EditValue;
                List<Currency> allCurrencies = (List<Currency>)((LookUpEditBase)sender).ItemsSource;
                ((LookUpEditBase)sender).SelectedIndex = allCurrencies.IndexOf(allCurrencies.Where(x => x.Shortcut.Equals(pln.Shortcut)).FirstOrDefault());
            }
        }
    }
}
