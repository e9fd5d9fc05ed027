using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using System.Xml.Serialization;

namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Ustawienia JPK_KR_PD roku obrachunkowego
    /// </summary>
    public class JPK_KR_PD_Settings : ComplexTypeWrapper
    {
        /// <summary>
        /// Identyfikator układu bilansu (słownik "Układy Bilansów")
        /// </summary>
        [XmlElement("BalanceArrangement")]
        public virtual ISimpleTypeWrapper<int> BalanceArrangement => GetProp<SimpleTypeWrapper<int>>(nameof(BalanceArrangement), () => new SimpleTypeWrapper<int>());

        /// <summary>
        /// Identyfikator układu RZiS (słownik "Układy RZiS")
        /// </summary>
        [XmlElement("ProfitAndLossArrangement")]
        public virtual ISimpleTypeWrapper<int> ProfitAndLossArrangement => GetProp<SimpleTypeWrapper<int>>(nameof(ProfitAndLossArrangement), () => new SimpleTypeWrapper<int>());

        /// <summary>
        /// Typ jednostki (skrót elementu słownika "Typy jednostek JPK_KR_PD")
        /// </summary>
        [XmlElement("UnitType")]
        public virtual ISimpleTypeWrapper<string> UnitType => GetProp<SimpleTypeWrapper<string>>(nameof(UnitType), () => new SimpleTypeWrapper<string>());

        /// <summary>
        /// Znaczniki KR bez ograniczeń typu konta i jednostki
        /// </summary>
        [XmlElement("OverrideKRMarkers")]
        public virtual ISimpleTypeWrapper<bool> OverrideKRMarkers => GetProp<SimpleTypeWrapper<bool>>(nameof(OverrideKRMarkers), () => new SimpleTypeWrapper<bool>());
    }
}
