using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Models;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// Znacznik katalogu JPK_KR_PD typu jednostki
    /// </summary>
    public class JpkMarker : AccountJpkMarkerDTO
    {
        public JPK_KR_PD_UnitType UnitType { get; set; }

        /// <summary>
        /// Znacznik podatkowy (PD); pozostałe to znaczniki KR
        /// </summary>
        public bool IsTaxMarker { get; set; }
    }
}
