namespace Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels
{
    /// <summary>
    /// Element drzewa wyboru z polem zaznaczenia (typ dokumentu, zespół kont, konto)
    /// </summary>
    public class SourceWithSelection
    {
        public int Id { get; set; }

        /// <summary>
        /// Identyfikator elementu nadrzędnego (korzenia)
        /// </summary>
        public int ParentId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Skrót, np. numer konta
        /// </summary>
        public string Shortcut { get; set; }

        /// <summary>
        /// Zaznaczenie; <c>null</c> gdy zaznaczona jest tylko część elementów podrzędnych
        /// </summary>
        public bool? IsSelected { get; set; }

        public bool IsRoot { get; set; }
    }
}
