using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// Definicja dokumentu roku obrachunkowego
    /// </summary>
    public class DocumentDefinitionDTO
    {
        public int Id { get; set; }

        public short YearId { get; set; }

        /// <summary>
        /// Symbol dokumentu, np. "FZ"
        /// </summary>
        public string DocumentShortcut { get; set; }

        public DocumentPattern DocumentPattern { get; set; }

        public bool Active { get; set; }
    }
}
