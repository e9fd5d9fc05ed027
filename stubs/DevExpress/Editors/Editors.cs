// Plain stand-in for the DevExpress WPF editors (DevExpress.Xpf.Editors): the values, items and
// events the code reads; drawing does nothing.
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// Unlike the DevExpress arguments, which carry the old and new values, these carry neither, so
    /// a handler must read EditValue from the sender.
    /// </summary>
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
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
                (d, e) => ((BaseEdit)d).EditValueChanged?.Invoke(d, new EditValueChangedEventArgs())));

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
    public class OpenPopupEventArgs : RoutedEventArgs
    {
    }

    public delegate void OpenPopupEventHandler(object sender, OpenPopupEventArgs e);

    public class PopupBaseEdit : BaseEdit
    {
        public ControlTemplate PopupContentTemplate { get; set; }

        public event ClosePopupEventHandler PopupClosed;

        public event OpenPopupEventHandler PopupOpening;

        public event ClosePopupEventHandler PopupClosing;

        /// <summary>
        /// This is a plain property here: setting it to true draws no drop-down and raises no
        /// PopupOpening, whereas DevExpress opens the popup and raises that event.
        /// </summary>
        public bool IsPopupOpen { get; set; }

        public void ClosePopup()
        {
            this.IsPopupOpen = false;
            this.PopupClosing?.Invoke(this, new ClosePopupEventArgs());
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

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(LookUpEditBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object SelectedItem
        {
            get => this.GetValue(SelectedItemProperty);
            set => this.SetValue(SelectedItemProperty, value);
        }

        public string DisplayMember { get; set; }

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

        public MaskType MaskType { get; set; }

        public EditSettingsHorizontalAlignment HorizontalContentAlignment { get; set; }
    }
}
