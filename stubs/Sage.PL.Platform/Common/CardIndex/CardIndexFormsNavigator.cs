// Stand-in for the host's card index forms (Sage.PL.Common.Interfaces.CardIndex): no form is shown;
// it keeps the forms it was asked to open, and a form answers with the object its caller (a test,
// the example host) set for it.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces.CardIndex
{
    public enum FormState
    {
        ViewOnly,
        Edit,
        EditForm
    }

    /// <summary>
    /// The form to open, its state, the id of its object and the filter of its card index.
    /// </summary>
    public class OpenEditFormArgs
    {
        public OpenEditFormArgs(string formName, FormState formState, int id = 0, IEnumerable<object> openArgs = null)
        {
            this.FormName = formName;
            this.FormState = formState;
            this.Id = id;
            this.OpenArgs = openArgs;
        }

        public string FormName { get; }

        public FormState FormState { get; }

        public int Id { get; }

        public IEnumerable<object> OpenArgs { get; }

        public Dictionary<string, object> NamedParams { get; } = new Dictionary<string, object>();

        public string FilterString { get; set; }
    }

    /// <summary>
    /// What a form was closed with.
    /// </summary>
    public class OpenFormResult
    {
        private readonly object value;

        public OpenFormResult(object value)
        {
            this.value = value;
        }

        /// <summary>
        /// The chosen object; default when none or of another type.
        /// </summary>
        public T Get<T>() => this.value is T result ? result : default;
    }

    public interface ICardIndexFormsNavigator
    {
        OpenFormResult OpenForm(OpenEditFormArgs args);
    }

    public class CardIndexFormsNavigator : ICardIndexFormsNavigator
    {
        /// <summary>
        /// The object each form answers with; a form with no entry is closed without one.
        /// </summary>
        public Dictionary<string, object> Answers { get; } = new Dictionary<string, object>();

        /// <summary>
        /// The forms opened.
        /// </summary>
        public List<OpenEditFormArgs> Opened { get; } = new List<OpenEditFormArgs>();

        public OpenFormResult OpenForm(OpenEditFormArgs args)
        {
            this.Opened.Add(args);
            return new OpenFormResult(this.Answers.TryGetValue(args.FormName, out object answer) ? answer : null);
        }
    }
}
