using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// Wzorzec księgowania (skrót): dokument, który tworzy, i znacznik, który mu nadaje
    /// </summary>
    public class BookingTemplateShortDTO
    {
        public int Id { get; set; }

        /// <summary>
        /// Identyfikator roku obrachunkowego
        /// </summary>
        public short YearId { get; set; }

        /// <summary>
        /// Nazwa; pusta, gdy wzorzec jej nie ma
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Symbol definicji dokumentu, np. "FZ"
        /// </summary>
        public string DocumentType { get; set; }

        public DocumentPattern Pattern { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Identyfikator znacznika dokumentu (jako tekst)
        /// </summary>
        public string Marker { get; set; }

        public bool Active { get; set; }

        public bool Deleted { get; set; }
    }
}
