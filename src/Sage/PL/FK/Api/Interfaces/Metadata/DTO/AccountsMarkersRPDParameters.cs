using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using System.Xml.Serialization;

namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Parametry okna znaczników RPD kont
    /// </summary>
    public class AccountsMarkersRPDParameters : ComplexTypeWrapper
    {
        /// <summary>
        /// Kwoty wyliczane także z zapisów w buforze
        /// </summary>
        [XmlElement("IncludeBufferData")]
        public virtual ISimpleTypeWrapper<bool> IncludeBufferData => GetProp<SimpleTypeWrapper<bool>>(nameof(IncludeBufferData), () => new SimpleTypeWrapper<bool>());
    }
}
