namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Notatka (nazwy pól jak w tabeli notatek)
    /// </summary>
    public class NotesDTO
    {
        /// <summary>
        /// Rodzaj obiektu, którego dotyczy notatka (15 - zapis księgowy)
        /// </summary>
        public int typ { get; set; }

        public int rokId { get; set; }

        /// <summary>
        /// Rodzaj notatki: 1 - zwykła, 2 - ważna
        /// </summary>
        public short pole { get; set; }

        /// <summary>
        /// Identyfikator obiektu, którego dotyczy notatka
        /// </summary>
        public int idExt { get; set; }

        /// <summary>
        /// Treść notatki
        /// </summary>
        public string dane { get; set; }
    }
}
