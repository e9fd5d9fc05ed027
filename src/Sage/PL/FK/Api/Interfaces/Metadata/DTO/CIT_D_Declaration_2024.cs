using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;

namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Deklaracja CIT-D (wzór od 2024 r.)
    /// </summary>
    public class CIT_D_Declaration_2024 : ComplexTypeWrapper
    {
    }
}
