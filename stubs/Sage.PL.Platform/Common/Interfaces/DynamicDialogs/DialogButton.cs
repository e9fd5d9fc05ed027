// Stand-in for the host's dynamic dialogs (Sage.PL.Common.Interfaces.DynamicDialogs): a dialog's
// button, set up fluently, with the callback run when it is clicked.
using System;

namespace Sage.PL.Common.Interfaces.DynamicDialogs
{
    public class DialogButton
    {
        private DialogButton(string name)
        {
            this.Name = name;
            this.Text = name;
        }

        public static DialogButton OK => new DialogButton(nameof(OK));

        public static DialogButton Cancel => new DialogButton(nameof(Cancel));

        public static DialogButton Break => new DialogButton(nameof(Break));

        /// <summary>
        /// The kind of the button: OK, Cancel or Break.
        /// </summary>
        public string Name { get; }

        public string Text { get; private set; }

        public Action<IDynamicDialog> Click { get; private set; }

        public DialogButton SetText(string text)
        {
            this.Text = text;
            return this;
        }

        public DialogButton SetPrimary() => this;

        public DialogButton SetDefault() => this;

        public DialogButton OnClick(Action<IDynamicDialog> click)
        {
            this.Click = click;
            return this;
        }
    }
}
