// Stand-in for the DevExpress text and image editors and the printing export settings that the
// report templates name (DevExpress.Xpf.Editors, DevExpress.Xpf.Printing).
using System.Windows;

namespace DevExpress.Xpf.Editors
{
    public class TextEdit : BaseEdit
    {
        /// <summary>
        /// Text is kept apart from EditValue here, so setting either one leaves the other as it
        /// was, whereas a DevExpress text editor keeps its text and its value in step.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextEdit));

        public string Text
        {
            get => (string)this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        public bool IsPrintingMode { get; set; }

        public TextWrapping TextWrapping { get; set; }
    }

    public class ImageEdit : BaseEdit
    {
        /// <summary>
        /// The image's address; nothing is drawn, so it is kept as given.
        /// </summary>
        public object Source { get; set; }

        public bool IsPrintingMode { get; set; }
    }
}

namespace DevExpress.Xpf.Printing
{
    public enum TargetType
    {
        Text,
        PageNumber
    }

    public enum PageNumberKind
    {
        Number,
        NumberOfTotal
    }

    public static class ExportSettings
    {
        public static readonly DependencyProperty TargetTypeProperty = DependencyProperty.RegisterAttached("TargetType", typeof(TargetType), typeof(ExportSettings));

        public static void SetTargetType(DependencyObject element, TargetType value) => element.SetValue(TargetTypeProperty, value);

        public static TargetType GetTargetType(DependencyObject element) => (TargetType)element.GetValue(TargetTypeProperty);
    }

    public static class PageNumberExportSettings
    {
        public static readonly DependencyProperty FormatProperty = DependencyProperty.RegisterAttached("Format", typeof(string), typeof(PageNumberExportSettings));

        public static readonly DependencyProperty KindProperty = DependencyProperty.RegisterAttached("Kind", typeof(PageNumberKind), typeof(PageNumberExportSettings));

        public static void SetFormat(DependencyObject element, string value) => element.SetValue(FormatProperty, value);

        public static string GetFormat(DependencyObject element) => (string)element.GetValue(FormatProperty);

        public static void SetKind(DependencyObject element, PageNumberKind value) => element.SetValue(KindProperty, value);

        public static PageNumberKind GetKind(DependencyObject element) => (PageNumberKind)element.GetValue(KindProperty);
    }
}
