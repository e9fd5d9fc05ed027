// Przestrzenie nazw FK, które importuje widok drzewa obrotów, nie biorąc z nich żadnego typu.
namespace Sage.PL.FK.Api.BusinessLayer.Entities.Filters
{
}

namespace Sage.PL.FK.Api.Interfaces.Commands
{
}

namespace Sage.PL.FK.Api.Interfaces.DependencyInjection
{
}

namespace Sage.PL.FK.Api.Interfaces.DictionarySearch
{
}

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.DependencyInjection
{
}

namespace Sage.PL.FK.Api.ViewLayer.Menu.CardIndex.Turnovers
{
}

namespace Sage.PL.FK.Api.ViewLayer.Menu.CardIndex.Turnovers.Commands
{
}

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.DependencyInjection
{
}
