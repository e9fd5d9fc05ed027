namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// Rozmiar i położenie okna zapisywane w ustawieniach użytkownika (XML)
    /// </summary>
    public class WindowSettings
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public double Left { get; set; }

        public double Top { get; set; }
    }
}
