// Stand-in for the DevExpress grid's column docking kinds.
namespace DevExpress.Xpf.Grid
{
    public enum FixedStyle
    {
        None,
        Left
    }
}
