namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// Kiedy rozliczono wpis: w trakcie roku podatkowego lub po nim
    /// </summary>
    public enum SettledAfterAccYearType : byte
    {
        None = 0,
        DuringAccYear = 1,
        AfterAccYear = 2
    }
}
