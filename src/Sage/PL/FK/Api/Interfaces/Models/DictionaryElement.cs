namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// Element słownika FK (np. układu bilansu, typu jednostki JPK_KR_PD)
    /// </summary>
    public class DictionaryElement
    {
        public int Id { get; set; }

        public string Shortcut { get; set; }

        public string Title { get; set; }
    }
}
