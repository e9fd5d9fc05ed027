/*
 * Displays one currency name and value and reports value changes through the ElementChanged
 * callback set by the parent. The value keeps a backing field next to its dependency property, so
 * a binding update that lands in OnCurrencyValueChanged is routed through the CLR setter and
 * raises ElementChanged, while the setter's own SetValue call does not loop back.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    /// <summary>
    /// Interaction logic for OssProcedureCurrencyView.xaml
    /// </summary>
    public partial class OssProcedureCurrencyView : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Akcja wywołana w momencie zmiany wartości jednej z kontrolek
        /// </summary>
        internal Action<string, double> ElementChanged;

        /// <summary>
        /// Mirror of the last value seen by the setter, starting as NaN like the property default;
        /// the setter compares against it to decide whether to store and report.
        /// </summary>
        double currencyValue = Double.NaN;
        /// <summary>
        /// Nazwa waluty
        /// </summary>
        public string CurrencyName
        {
            get
            {
                return (string)GetValue(CurrencyNameProperty);
            }
            set
            {
                SetValue(CurrencyNameProperty, value);
            }
        }

        /// <summary>
        /// Wartość waluty
        /// </summary>
        public double CurrencyValue
        {
            get
            {
                return (double)GetValue(CurrencyValueProperty);
            }
            set
            {
                // Loop guard: when OnCurrencyValueChanged calls back in with the value just
                // stored, the field already matches and nothing runs again.
                if (currencyValue != value)
                {
                    currencyValue = value;
                    SetValue(CurrencyValueProperty, currencyValue);

                    // Reported with the current name; the callback is null until the parent
                    // assigns it, so earlier assignments go unreported.
                    ElementChanged?.Invoke(CurrencyName, currencyValue);
                }
            }
        }

        /// <summary>
        /// CurrencyNameProperty -  Nazwa waluty
        /// </summary>
        public static DependencyProperty CurrencyNameProperty = DependencyProperty.Register("CurrencyName", typeof(string), typeof(OssProcedureCurrencyView),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrencyNameChanged));

        /// <summary>
        /// CurrencyValueProperty -  Wartość waluty
        /// </summary>
        public static DependencyProperty CurrencyValueProperty = DependencyProperty.Register("CurrencyValue", typeof(double), typeof(OssProcedureCurrencyView),
        new FrameworkPropertyMetadata(Double.NaN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrencyValueChanged));

        public OssProcedureCurrencyView()
        {
            InitializeComponent();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        private static void OnCurrencyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var currency = (OssProcedureCurrencyView)d;
            // Routes through the setter, whose SetValue with the same string raises no second
            // callback.
            currency.CurrencyName = e.NewValue.ToString();
        }

        private static void OnCurrencyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var currency = (OssProcedureCurrencyView)d;
            // Hands binding or direct SetValue changes to the setter so the backing field updates
            // and ElementChanged fires.
            currency.CurrencyValue = (double)e.NewValue;
        }
    }
}
