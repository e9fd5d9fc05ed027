namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Konto syntetyczne planu kont
    /// </summary>
    public class AccountsPlanDTO
    {
        /// <summary>
        /// Identyfikator konta w planie kont roku
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Numer konta syntetycznego
        /// </summary>
        public int syntet { get; set; }

        /// <summary>
        /// Nazwa konta
        /// </summary>
        public string nazwa { get; set; }
    }
}
