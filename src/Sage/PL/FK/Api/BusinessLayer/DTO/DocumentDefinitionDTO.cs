using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// Definicja (typ) dokumentu
    /// </summary>
    public class DocumentDefinitionDTO
    {
        public int Id { get; set; }

        /// <summary>
        /// Rok obrachunkowy definicji
        /// </summary>
        public short YearId { get; set; }

        /// <summary>
        /// Skrót typu dokumentu, np. "FZ"
        /// </summary>
        public string DocumentShortcut { get; set; }

        /// <summary>
        /// Wzorzec dokumentu
        /// </summary>
        public DocumentPattern DocumentPattern { get; set; }

        /// <summary>
        /// Czy definicja jest aktywna
        /// </summary>
        public bool Active { get; set; } = true;

        /// <summary>
        /// Użytkownicy uprawnieni do dokumentów tego typu
        /// </summary>
        public List<int> UserIds { get; set; } = new List<int>();
    }
}
