namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// Rodzaj nadawanych znaczników JPK_KR_PD: OC (Znacznik1, Znacznik2) albo PD
    /// </summary>
    public enum JpkMarkersType
    {
        OC,
        PD
    }
}
