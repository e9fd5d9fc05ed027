using Lorvomex.Business.Cloud.Interfaces.DTO;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Sage.PL.FK.Api.BusinessLayer.Helpers
{
    public static class KSeFCardIndexDTOExtensions
    {
        /// <summary>
        /// Rodzaj faktury: strona, po której stoi firma; null dla braku faktury
        /// </summary>
        public static InvoiceBoundEnumType? GetKind(this KSeFCardIndexDTO invoice)
        {
            return invoice?.InvoiceBoundEnum;
        }
    }
}
