namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// Znacznik JPK_KR_PD z katalogu znaczników typu jednostki
    /// </summary>
    public class AccountJpkMarkerDTO
    {
        public string Shortcut { get; set; }

        public string Description { get; set; }
    }
}
