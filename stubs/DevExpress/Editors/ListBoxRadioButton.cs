// Stand-in for DevExpress.Xpf.Editors.ListBoxRadioButton: a radio button of a group of choices.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class ListBoxRadioButton : RadioButton
    {
    }
}
