/*
 * Holds one field of a stored declaration, identified by declaration id and field number, with its
 * value as an amount, text or optional date.
 */
using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Pole deklaracji wg numeru pola
    /// </summary>
    public class DeclarationDataFieldDTO
    {
        public long DeclarationId { get; set; }

        public int FieldNumber { get; set; }

        public decimal AmountValue { get; set; }

        public string StringValue { get; set; }

        public DateTime? DateValue { get; set; }

        public string Description { get; set; }
    }
}
