// Stand-in for the host's path of a form field (Sage.PL.Common.Metadata.API.DTO).
namespace Sage.PL.Common.Metadata.API.DTO
{
    public class XPath
    {
    }
}
