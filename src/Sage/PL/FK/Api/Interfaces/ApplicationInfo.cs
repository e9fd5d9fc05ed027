namespace Sage.PL.FK.Api.Interfaces
{
    /// <summary>
    /// Dane modułu FK w programie hosta
    /// </summary>
    public static class ApplicationInfo
    {
        /// <summary>
        /// Kod modułu, pod którym host przechowuje jego ustawienia
        /// </summary>
        public const string ModuleCode = "FK";
    }
}
