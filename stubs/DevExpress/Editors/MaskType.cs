// Stand-in for the DevExpress editors' mask kinds and content alignments.
namespace DevExpress.Xpf.Editors
{
    public enum MaskType
    {
        None,
        Numeric
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    public enum EditSettingsHorizontalAlignment
    {
        Default,
        Right
    }
}
