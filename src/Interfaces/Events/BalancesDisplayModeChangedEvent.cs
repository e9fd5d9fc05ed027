using Sage.PL.FK.Api.ViewLayer.Interfaces.Enums;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Events
{
    /// <summary>
    /// Zmiana sposobu wyświetlania sald w oknie obrotów o danym UniqueId
    /// </summary>
    public class BalancesDisplayModeChangedEvent
    {
        public string UniqueId { get; set; }

        public BalanceDisplayMode DisplayMode { get; set; }
    }
}
