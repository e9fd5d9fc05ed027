namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Element drzewa (np. kategoria EDP); grupy mają identyfikatory ujemne
    /// </summary>
    public class HierarchicalDataDTO
    {
        public int ID { get; set; }

        /// <summary>
        /// Element nadrzędny; 0 - brak
        /// </summary>
        public int ParentID { get; set; }

        public string Name { get; set; }
    }
}
