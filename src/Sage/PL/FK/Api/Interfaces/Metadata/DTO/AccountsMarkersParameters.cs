/*
 * Carries the parameters of an accounts-markers window: an account text and a switch, each a
 * wrapper fetched through GetProp by property name.
 */
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using System.Xml.Serialization;

namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Parametry okna znaczników kont
    /// </summary>
    public class AccountsMarkersParameters : ComplexTypeWrapper
    {
        /// <summary>
        /// ReadMainRows of the markers tree repository documents this text as a mask of accounts
        /// separated by ';', with '*' and '?' patterns.
        /// </summary>
        [XmlElement("Account")]
        public virtual ISimpleTypeWrapper<string> Account => GetProp<SimpleTypeWrapper<string>>(nameof(Account), () => new SimpleTypeWrapper<string>());

        [XmlElement("ShowOnlyAssignedPositions")]
        public virtual ISimpleTypeWrapper<bool> ShowOnlyAssignedPositions => GetProp<SimpleTypeWrapper<bool>>(nameof(ShowOnlyAssignedPositions), () => new SimpleTypeWrapper<bool>());
    }
}
