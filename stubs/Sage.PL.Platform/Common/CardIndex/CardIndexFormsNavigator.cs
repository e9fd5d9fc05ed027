// Stand-in for the host's navigation to card index windows (Sage.PL.Common.Interfaces.CardIndex):
// it keeps the windows it was asked to open.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces.CardIndex
{
    public enum FormState
    {
        AddForm,
        EditForm,
        ViewForm
    }

    /// <summary>
    /// A window to open: its name, state and the filter of its card index.
    /// </summary>
    public class OpenEditFormArgs
    {
        public OpenEditFormArgs(string formName, FormState formState)
        {
            this.FormName = formName;
            this.FormState = formState;
        }

        public string FormName { get; }

        public FormState FormState { get; }

        public string FilterString { get; set; }
    }

    public interface ICardIndexFormsNavigator
    {
        void OpenForm(OpenEditFormArgs args);
    }

    public class CardIndexFormsNavigator : ICardIndexFormsNavigator
    {
        public List<OpenEditFormArgs> Opened { get; } = new List<OpenEditFormArgs>();

        public void OpenForm(OpenEditFormArgs args) => this.Opened.Add(args);
    }
}
