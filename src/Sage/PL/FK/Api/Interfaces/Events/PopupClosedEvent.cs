namespace Sage.PL.FK.Api.Interfaces.Events
{
    /// <summary>
    /// Zamknięto okno parametrów
    /// </summary>
    public class PopupClosedEvent
    {
    }
}
