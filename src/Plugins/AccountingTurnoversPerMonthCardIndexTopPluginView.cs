/*
 * Code-behind for a WPF user control with a currency look-up editor. Its handler acts only when
 * the change leaves the selection empty. It then adds the edit value to the selection and points
 * SelectedIndex at the currency that shares its Shortcut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Sage.PL.FK.Api.ViewLayer.Plugins
{
    /// <summary>
    /// Interaction logic for AccountingTurnoversPerMonthCardIndexTopPluginView.xaml
    /// </summary>
    public partial class AccountingTurnoversPerMonthCardIndexTopPluginView : UserControl
    {
        public AccountingTurnoversPerMonthCardIndexTopPluginView()
        {
            this.InitializeComponent();
        }
        private void CurrecyLookUpEdit_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (((System.Collections.ObjectModel.ObservableCollection<object>)((DevExpress.Xpf.Editors.LookUpEditBase)sender).SelectedItems).Count() == 0)
            {
                ((System.Collections.ObjectModel.ObservableCollection<object>)((DevExpress.Xpf.Editors.LookUpEditBase)sender).SelectedItems).Add((((DevExpress.Xpf.Editors.LookUpEditBase)sender).EditValue) as object);

                Sage.PL.FK.Api.BusinessLayer.Entities.Currency pln = (Sage.PL.FK.Api.BusinessLayer.Entities.Currency)((DevExpress.Xpf.Editors.LookUpEditBase)sender).EditValue;
                // Example: with items PLN, EUR and USD and an edit value whose Shortcut is EUR,
                // Where/FirstOrDefault picks the EUR item and IndexOf gives 1. If no item matches,
                // FirstOrDefault yields null, and IndexOf returns -1 when the list holds no null.
                List<Sage.PL.FK.Api.BusinessLayer.Entities.Currency> allCurrencies = (List<Sage.PL.FK.Api.BusinessLayer.Entities.Currency>)((DevExpress.Xpf.Editors.LookUpEditBase)sender).ItemsSource;
                ((DevExpress.Xpf.Editors.LookUpEditBase)sender).SelectedIndex = allCurrencies.IndexOf(allCurrencies.Where(x => x.Shortcut.Equals(pln.Shortcut)).FirstOrDefault());
            }
        }
    }
}
