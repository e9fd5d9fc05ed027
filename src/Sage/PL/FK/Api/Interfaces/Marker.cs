namespace Sage.PL.FK.Api.Interfaces
{
    /// <summary>
    /// Znacznik dokumentu
    /// </summary>
    public class Marker
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
