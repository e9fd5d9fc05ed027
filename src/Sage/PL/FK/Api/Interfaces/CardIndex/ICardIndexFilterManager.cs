using Sage.PL.App.Interfaces;

namespace Sage.PL.FK.Api.Interfaces.CardIndex
{
    /// <summary>
    /// Parametry (XML) okien kartoteki, po jednym zestawie na okno wg jego UniqueId
    /// </summary>
    public interface ICardIndexFilterManager
    {
        /// <summary>
        /// Utworzenie parametrów domyślnych okna albo dopasowanie okresu już istniejących
        /// </summary>
        void CreateParametersFor(IUniqueElement uid);

        bool ContainsParametersFor(IUniqueElement uid);

        string GetParametersFor(IUniqueElement uid);

        void RemoveParametersFor(IUniqueElement uid);

        void SetParametersFor(IUniqueElement uid, string parameters);

        /// <summary>
        /// Dodanie parametru zewnętrznego (element "EXT" + klucz) do parametrów okna
        /// </summary>
        void AddExternalParameterTo(IUniqueElement uid, string key, string value);

        string CreateFilterStringFor(IUniqueElement uid);

        /// <summary>
        /// Zapisanie parametrów pod identyfikatorem okna zawartym w nich (element Uid)
        /// </summary>
        IUniqueElement Inject(string parameters);
    }
}
