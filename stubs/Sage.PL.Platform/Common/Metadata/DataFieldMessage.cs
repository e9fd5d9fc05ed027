// Stand-in for the host platform's message about a form's field (Sage.PL.Common.Metadata.API.DTO).
namespace Sage.PL.Common.Metadata.API.DTO
{
    public class DataFieldMessage
    {
    }
}
