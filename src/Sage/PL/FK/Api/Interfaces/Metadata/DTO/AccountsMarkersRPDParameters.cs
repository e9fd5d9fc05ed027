using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;

namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Parametry okna znaczników RPD kont
    /// </summary>
    public class AccountsMarkersRPDParameters : ComplexTypeWrapper
    {
    }
}
