// Stand-in for the host's dictionary of JPK_V7 document attributes (Sage.PL.Common.Business.Interfaces.Dictionaries.Services):
// no dialog is shown; the choice is the one its caller (a test, the example host) set.
namespace Sage.PL.Common.Business.Interfaces.Dictionaries.Services
{
    public interface IJPKV7DocumentAttributesUIService
    {
        /// <summary>
        /// Lets the user choose the attributes; <paramref name="attributes"/> holds the chosen ones.
        /// </summary>
        void ShowMultiSelectDialog(ref string attributes, string title, string description, bool readOnly);
    }

    public class JPKV7DocumentAttributesUIService : IJPKV7DocumentAttributesUIService
    {
        /// <summary>
        /// The attributes the user chooses; <c>null</c>: the dialog is cancelled.
        /// </summary>
        public string Choice { get; set; }

        public void ShowMultiSelectDialog(ref string attributes, string title, string description, bool readOnly)
        {
            if (this.Choice != null && !readOnly)
            {
                attributes = this.Choice;
            }
        }
    }
}
