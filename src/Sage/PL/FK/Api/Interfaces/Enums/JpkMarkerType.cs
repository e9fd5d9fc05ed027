namespace Sage.PL.FK.Api.Interfaces.Enums
{
    /// <summary>
    /// Znaczniki nadawane w oknie znaczników JPK: Znacznik1, Znacznik1 i Znacznik2, znacznik PD
    /// </summary>
    public enum JpkMarkerType
    {
        Position1,
        Position2,
        PD
    }
}
