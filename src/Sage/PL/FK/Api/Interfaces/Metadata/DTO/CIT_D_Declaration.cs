using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;

namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Deklaracja CIT-D
    /// </summary>
    public class CIT_D_Declaration : ComplexTypeWrapper
    {
    }
}
