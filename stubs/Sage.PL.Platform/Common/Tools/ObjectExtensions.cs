// Stand-in for the host's XML tool (Sage.PL.Common.Tools): an object serialized to XML.
using System.IO;
using System.Xml.Serialization;

namespace Sage.PL.Common.Tools
{
    public static class ObjectExtensions
    {
        public static string ToXml(this object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }
    }
}
