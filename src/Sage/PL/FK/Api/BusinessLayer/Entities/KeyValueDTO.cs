namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Pozycja listy wyboru
    /// </summary>
    public class KeyValueDTO
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
