// Plain stand-in for the DevExpress WPF editors (DevExpress.Xpf.Editors): the values, items and
// events the code reads; drawing does nothing.
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public class ClosePopupEventArgs : RoutedEventArgs
    {
    }

    public delegate void ClosePopupEventHandler(object sender, ClosePopupEventArgs e);

    /// <summary>
    /// An editor with a value.
    /// </summary>
    public class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((BaseEdit)d).EditValueChanged?.Invoke(d, new EditValueChangedEventArgs(e.OldValue, e.NewValue))));

        public object EditValue
        {
            get => this.GetValue(EditValueProperty);
            set => this.SetValue(EditValueProperty, value);
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(BaseEdit));

        public bool IsReadOnly
        {
            get => (bool)this.GetValue(IsReadOnlyProperty);
            set => this.SetValue(IsReadOnlyProperty, value);
        }

        public event EditValueChangedEventHandler EditValueChanged;
    }

    /// <summary>
    /// An editor with a drop-down.
    /// </summary>
    public class PopupBaseEdit : BaseEdit
    {
        public event ClosePopupEventHandler PopupClosed;

        /// <summary>
        /// The content of the drop-down.
        /// </summary>
        public ControlTemplate PopupContentTemplate { get; set; }

        public bool IsPopupOpen { get; set; }

        public void ClosePopup()
        {
            this.IsPopupOpen = false;
            this.PopupClosed?.Invoke(this, new ClosePopupEventArgs());
        }
    }

    /// <summary>
    /// A drop-down list of items.
    /// </summary>
    public class LookUpEditBase : PopupBaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(LookUpEditBase));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)this.GetValue(ItemsSourceProperty);
            set => this.SetValue(ItemsSourceProperty, value);
        }

        public string DisplayMember { get; set; }

        /// <summary>
        /// The field of the chosen item that is the editor's value; none: the item itself.
        /// </summary>
        public string ValueMember { get; set; }

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public int SelectedIndex { get; set; } = -1;
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>
    /// How a grid column edits and shows its values.
    /// </summary>
    public class BaseEditSettings : DependencyObject
    {
        public string DisplayFormat { get; set; }
    }

    public class TextEditSettings : BaseEditSettings
    {
        public CultureInfo MaskCulture { get; set; }

        public bool MaskUseAsDisplayFormat { get; set; }
    }
}
