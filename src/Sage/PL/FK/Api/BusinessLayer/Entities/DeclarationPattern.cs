using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories.Declarations;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wzór deklaracji z okresem obowiązywania
    /// </summary>
    public class DeclarationPattern
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public DeclarationType Type { get; set; }

        public DateTime ValidFrom { get; set; }

        /// <summary>
        /// Koniec obowiązywania; brak - obowiązuje nadal
        /// </summary>
        public DateTime? ValidTo { get; set; }

        public List<DeclarationPatternField> Fields { get; set; } = new List<DeclarationPatternField>();
    }
}
