namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Wynik sprawdzenia konta niepodatkowego; każdy stan poza <see cref="AccountOk"/> blokuje zapis
    /// </summary>
    public enum AccountValidationFlag
    {
        AccountOk = 0,

        /// <summary>
        /// Nie wskazano, czy konto jest kosztem czy przychodem
        /// </summary>
        AccountNoSettings,

        /// <summary>
        /// Konta nie ma w planie kont roku
        /// </summary>
        AccountNoSettingsId,

        /// <summary>
        /// Na liście jest już konto nadrzędne, które obejmuje to konto
        /// </summary>
        AccountNotNeeded,

        /// <summary>
        /// Konto zespołu 0 (aktywa trwałe i inwestycje) wskazane jako przychód
        /// </summary>
        AccountProfitWithInvesting
    }
}
