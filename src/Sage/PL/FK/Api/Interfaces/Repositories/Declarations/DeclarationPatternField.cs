namespace Sage.PL.FK.Api.Interfaces.Repositories.Declarations
{
    /// <summary>
    /// Pole wzoru deklaracji
    /// </summary>
    public class DeclarationPatternField
    {
        /// <summary>
        /// Numer pola (jak na formularzu deklaracji)
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Pole wyliczane z innych pól deklaracji
        /// </summary>
        public bool Calculated { get; set; }

        /// <summary>
        /// Pole, które nie przyjmuje wpisów EDP
        /// </summary>
        public bool Forbidden { get; set; }

        /// <summary>
        /// XML z kategoriami EDP dozwolonymi w polu, np. "&lt;Categories&gt;&lt;EDPCategory&gt;30&lt;/EDPCategory&gt;&lt;/Categories&gt;"
        /// </summary>
        public string ExtendedProperties { get; set; }
    }
}
