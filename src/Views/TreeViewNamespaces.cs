// Przestrzenie nazw FK, które importuje widok drzewa obrotów, nie biorąc z nich żadnego typu.
namespace Sage.PL.FK.Api.BusinessLayer.Entities.Filters
{
    internal static class EntitiesFilters
    {
    }
}

namespace Sage.PL.FK.Api.Interfaces.Commands
{
    internal static class InterfacesCommands
    {
    }
}

namespace Sage.PL.FK.Api.Interfaces.DependencyInjection
{
    internal static class InterfacesDependencyInjection
    {
    }
}

namespace Sage.PL.FK.Api.Interfaces.DictionarySearch
{
    internal static class InterfacesDictionarySearch
    {
    }
}

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.DependencyInjection
{
    internal static class ViewInterfacesDependencyInjection
    {
    }
}

namespace Sage.PL.FK.Api.ViewLayer.Menu.CardIndex.Turnovers
{
    internal static class TurnoversMenu
    {
    }
}

namespace Sage.PL.FK.Api.ViewLayer.Menu.CardIndex.Turnovers.Commands
{
    internal static class TurnoversMenuCommands
    {
    }
}

namespace Sage.PL.FK.Api.ViewLayer.ViewModel.DependencyInjection
{
    internal static class ViewModelDependencyInjection
    {
    }
}
