using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Kategoria EDP lub ich grupa (identyfikator ujemny) w danych firmy
    /// </summary>
    public class EDPCategoryDTO
    {
        public int Id { get; set; }

        /// <summary>
        /// Grupa kategorii; 0 - brak
        /// </summary>
        public int ParentId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Rodzaj deklaracji, do której trafiają wpisy kategorii
        /// </summary>
        public DeclarationType DeclarationType { get; set; }
    }
}
