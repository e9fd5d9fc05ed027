/*
 * Wraps a note on an accounting record as a metadata complex type with three XML-mapped values:
 * record id, note text and importance flag. Each property reads its wrapper through GetProp keyed
 * by its own name. It passes a factory that supplies a new empty wrapper.
 */
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using System.Xml.Serialization;

namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Notatka do zapisu księgowego
    /// </summary>
    public class AccountNote : ComplexTypeWrapper
    {
        [XmlElement("RecordId")]
        public virtual ISimpleTypeWrapper<int> RecordId => GetProp<SimpleTypeWrapper<int>>(nameof(RecordId), () => new SimpleTypeWrapper<int>());

        [XmlElement("NoteDescription")]
        public virtual ISimpleTypeWrapper<string> NoteDescription => GetProp<SimpleTypeWrapper<string>>(nameof(NoteDescription), () => new SimpleTypeWrapper<string>());

        [XmlElement("IsImportantNote")]
        public virtual ISimpleTypeWrapper<bool> IsImportantNote => GetProp<SimpleTypeWrapper<bool>>(nameof(IsImportantNote), () => new SimpleTypeWrapper<bool>());
    }
}
