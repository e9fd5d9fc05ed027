namespace Sage.PL.FK.Api.Interfaces.Events
{
    /// <summary>
    /// Zmieniono ustawienia JPK_KR_PD (układy, typ jednostki, nadpisywanie znaczników KR)
    /// </summary>
    public class JpkKrPdSettingsChangedEvent
    {
    }
}
