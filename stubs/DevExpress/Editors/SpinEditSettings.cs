// Stand-in for the DevExpress number editor settings of a column (DevExpress.Xpf.Editors.Settings).
namespace DevExpress.Xpf.Editors.Settings
{
    public class SpinEditSettings : BaseEditSettings
    {
    }
}
