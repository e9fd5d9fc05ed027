namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// Wzorzec definicji dokumentu: rodzaje dokumentów sprzedaży (PS, FS...) i zakupu (FZ...)
    /// </summary>
    public enum DocumentPattern
    {
        PS,
        FS,
        FSk,
        FSp,
        FSzw,
        FZ,
        FZk,
        FZp,
        FZs,
        FZsw,
        FZzw
    }
}
