// Stand-in for the host application's data (Sage.PL.App.Interfaces.IApplicationInfo): the product
// name and version the host (a test, the example) sets.
namespace Sage.PL.App.Interfaces
{
    public class HostApplicationInfo : IApplicationInfo
    {
        public string ProductNameWithLine { get; set; }

        public string ProductNameWithLineAndCompany { get; set; }

        public string ProductVersion { get; set; }
    }
}
