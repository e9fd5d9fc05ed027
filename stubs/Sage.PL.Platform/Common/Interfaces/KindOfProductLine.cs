// Stand-in for the host platform's product lines (Sage.PL.Common.Interfaces).
namespace Sage.PL.Common.Interfaces
{
    /// <summary>
    /// The product line of the host application.
    /// </summary>
    public enum KindOfProductLine
    {
        ERP,
        Comercial
    }
}
