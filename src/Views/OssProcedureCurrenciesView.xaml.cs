/*
 * Shows one OssProcedureCurrencyView for each entry of a bound currency-code-to-value dictionary
 * and passes each edit back to the OssProcedureViewModel in the DataContext. A binding update
 * reaches the property-changed callback, which calls the CLR setter; the setter stores the value
 * and rebuilds the child controls, each wired to OnElementChanged.
 */
using Sage.PL.Common.Controls.Helpers;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for OssProcedureCurrenciesView.xaml
    /// </summary>
    public partial class OssProcedureCurrenciesView : UserControl, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Słownik kodów walut i wartości
        /// </summary>
        public Dictionary<string, double> Currencies
        {
            get
            {
                return (Dictionary<string, double>)GetValue(CurrenciesProperty);
            }
            // Binding does not go through this setter, so OnValueChanged calls it to rebuild the
            // children; its own SetValue then sees the same dictionary instance and raises no
            // further callback.
            set
            {
                SetValue(CurrenciesProperty, value);
                CurrenciesControls.Children.Clear();
                // ElementChanged is assigned after CurrencyValue in the initializer, so the
                // initial values do not notify the view model; only later edits do.
                value.ForEach(c => CurrenciesControls.Children.Add(new OssProcedureCurrencyView()
                {
                    CurrencyName = c.Key,
                    CurrencyValue = c.Value,
                    Margin = new Thickness(8, 3, 8, 3),
                    ElementChanged = OnElementChanged
                }));
            }
        }

        /// <summary>
        /// CurrenciesProperty - Słownik kodów walut i wartości
        /// </summary>
        public static DependencyProperty CurrenciesProperty = DependencyProperty.Register("Currencies", typeof(Dictionary<string, double>), typeof(OssProcedureCurrenciesView),
        new FrameworkPropertyMetadata(new Dictionary<string, double>(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public OssProcedureCurrenciesView()
        {
            InitializeComponent();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OssProcedureCurrenciesView).Currencies = (Dictionary<string, double>)e.NewValue;
        }

        /// <summary>
        /// Does nothing when the DataContext is not an OssProcedureViewModel.
        /// </summary>
        private void OnElementChanged(string key, double value)
        {
            (this.DataContext as OssProcedureViewModel)?.CurrencyElementChange(key, value);
        }
    }
}
