// Stand-in for the host's card index forms (Sage.PL.Common.Interfaces.CardIndex): no form is shown;
// the navigator keeps the forms it was asked to open.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces.CardIndex
{
    /// <summary>
    /// What form to open: its data name, state, object and arguments.
    /// </summary>
    public class OpenEditFormArgs
    {
        public OpenEditFormArgs(string formName, FormState formState, int objectId, IEnumerable<object> openArgs)
        {
            this.FormName = formName;
            this.FormState = formState;
            this.ObjectId = objectId;
            this.OpenArgs = openArgs;
        }

        public string FormName { get; }

        public FormState FormState { get; }

        public int ObjectId { get; }

        public IEnumerable<object> OpenArgs { get; }

        public Dictionary<string, object> NamedParams { get; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// Opens the forms of the host's card indexes.
    /// </summary>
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
