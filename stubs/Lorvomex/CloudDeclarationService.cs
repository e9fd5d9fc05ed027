// Plain stand-in for the maker's cloud service of e-declarations (Lorvomex.Business.Cloud.Interfaces.Services):
// the declarations card index takes it and calls none of its members; the host hands in the plain one.
namespace Lorvomex.Business.Cloud.Interfaces.Services
{
    public interface ICloudDeclarationService
    {
    }

    public class CloudDeclarationService : ICloudDeclarationService
    {
    }
}
