namespace Sage.PL.FK.Api.Interfaces.Enums
{
    /// <summary>
    /// Stan wpisu EDP
    /// </summary>
    public enum EDPStatus
    {
        Oczekujacy = 1,

        /// <summary>
        /// Wpis do zeznania
        /// </summary>
        WpisDoZeznania = 2
    }
}
