// Plain stand-in for the XtraReports controls (DevExpress.XtraReports.UI): each control keeps the
// texts, bindings, sizes and children its caller sets; drawing does nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DevExpress.Utils;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public enum SummaryRunning
    {
        None,
        Group,
        Report
    }

    /// <summary>
    /// Sets a control's property from an expression over the data row when the event fires.
    /// </summary>
    public class ExpressionBinding
    {
        public ExpressionBinding(string eventName, string propertyName, string expression)
        {
            this.EventName = eventName;
            this.PropertyName = propertyName;
            this.Expression = expression;
        }

        public string EventName { get; }

        public string PropertyName { get; }

        public string Expression { get; }
    }

    public class XRSummary
    {
        public SummaryRunning Running { get; set; }
    }

    public class XRControlCollection : Collection<XRControl>
    {
        /// <summary>
        /// The control of that name; <c>null</c> when there is none.
        /// </summary>
        public XRControl this[string name] => this.FirstOrDefault(c => c.Name == name);
    }

    public class XRControl
    {
        public string Name { get; set; }

        public virtual string Text { get; set; }

        public PointFloat LocationF { get; set; }

        public virtual float WidthF { get; set; }

        public virtual float HeightF { get; set; }

        public Font Font { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public BorderSide Borders { get; set; }

        public float BorderWidth { get; set; }

        public PaddingInfo Padding { get; set; }

        public bool KeepTogether { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// The format of the shown value, e.g. "{0:N2}".
        /// </summary>
        public string TextFormatString { get; set; }

        public XRSummary Summary { get; set; }

        public List<ExpressionBinding> ExpressionBindings { get; } = new List<ExpressionBinding>();

        public XRControlCollection Controls { get; } = new XRControlCollection();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// The texts of this control and its children in order: one line a row.
        /// </summary>
        internal virtual IEnumerable<string> Lines(object row)
            => new[] { this.TextFor(row) }.Where(t => !string.IsNullOrEmpty(t)).Concat(this.Controls.SelectMany(c => c.Lines(row)));

        /// <summary>
        /// The text with the data row's "[Field]" values put in; a text bound to a plain "[Field]"
        /// is that value in the control's format.
        /// </summary>
        internal string TextFor(object row)
        {
            string expression = this.ExpressionBindings.FirstOrDefault(b => b.PropertyName == "Text")?.Expression?.Trim();
            if (row == null)
            {
                return this.Text;
            }

            string field = RowFields.FieldOf(expression);
            if (field != null)
            {
                object value = RowFields.Value(row, field);
                return this.TextFormatString == null ? System.Convert.ToString(value) : string.Format(this.TextFormatString, value);
            }

            return this.Text == null ? null : Regex.Replace(this.Text, @"\[(\w+)\]", m => RowFields.Property(row, m.Groups[1].Value) is PropertyInfo property ? System.Convert.ToString(property.GetValue(row)) : m.Value);
        }
    }

    public class XRLabel : XRControl
    {
    }

    public class XRTableCell : XRControl
    {
    }

    public class XRTableRow : XRControl
    {
        public List<XRTableCell> Cells { get; } = new List<XRTableCell>();

        internal override IEnumerable<string> Lines(object row) => new[] { string.Join("\t", this.Cells.Select(c => c.TextFor(row))) };
    }

    public class XRTable : XRControl
    {
        public List<XRTableRow> Rows { get; } = new List<XRTableRow>();

        /// <summary>
        /// The table takes the height of its rows.
        /// </summary>
        public void AdjustSize() => this.HeightF = this.Rows.Sum(r => r.HeightF);

        internal override IEnumerable<string> Lines(object row) => this.Rows.SelectMany(r => r.Lines(row));
    }
}
