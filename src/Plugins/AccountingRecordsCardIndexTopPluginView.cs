/*
 * Code-behind for a WPF user control with a currency look-up editor. When an edit-value change
 * leaves nothing selected, the handler adds the edit value to the selection. It then sets
 * SelectedIndex to the first currency in the items source that has the same Shortcut.
 */
using DevExpress.Xpf.Editors;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Interaction logic for AccountingRecordsCardIndexTopPluginView.xaml
    /// </summary>
    public partial class AccountingRecordsCardIndexTopPluginView : UserControl
    {
        public AccountingRecordsCardIndexTopPluginView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The casts require SelectedItems to be an ObservableCollection&lt;object&gt; and
        /// ItemsSource to be a List&lt;Currency&gt;. The SelectedIndex assignment goes through
        /// Dispatcher.Invoke, which runs it synchronously on the application's dispatcher thread.
        /// </summary>
        private void CurrecyLookUpEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if(((System.Collections.ObjectModel.ObservableCollection<object>)((LookUpEditBase)sender).SelectedItems).Count() == 0)
            {
                ((System.Collections.ObjectModel.ObservableCollection<object>)((LookUpEditBase)sender).SelectedItems).Add((((LookUpEditBase)sender).EditValue) as object);

                Currency pln = (Currency)((LookUpEditBase)sender).EditValue;
                List<Currency> allCurrencies = (List<Currency>)((LookUpEditBase)sender).ItemsSource;
                System.Windows.Application.Current.Dispatcher.Invoke(() => ((LookUpEditBase)sender).SelectedIndex = allCurrencies.IndexOf(allCurrencies.Where(x => x.Shortcut.Equals(pln.Shortcut)).FirstOrDefault()));
            }
        }
    }
}
