// Stand-in for the host platform's metadata DTO factory: builds a DTO from a form's XML data.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using Sage.PL.Common.Metadata.API.Extensions;

namespace Sage.PL.Common.Metadata.API.Services
{
    /// <summary>
    /// Creates metadata DTOs.
    /// </summary>
    public interface IMetadataDTOFactory
    {
        /// <summary>
        /// A DTO whose fields take the values of the XML data's root elements of the same names.
        /// </summary>
        T CreateFromData<T>(string data) where T : IComplexTypeWrapper, new();
    }

    public class MetadataDTOFactory : IMetadataDTOFactory
    {
        public T CreateFromData<T>(string data) where T : IComplexTypeWrapper, new()
        {
            var dto = new T();
            Fill(dto, data.GetXDocument().Root);
            return dto;
        }

        /// <summary>
        /// Sets each field from the element named by its XmlElement attribute, or by the property.
        /// </summary>
        private static void Fill(IComplexTypeWrapper dto, XElement root)
        {
            foreach (PropertyInfo property in dto.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(p => typeof(ITypeWrapper).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0))
            {
                string name = property.GetCustomAttributes<XmlElementAttribute>().FirstOrDefault()?.ElementName;
                var field = (ITypeWrapper)property.GetValue(dto);
                XElement element = root?.Element(string.IsNullOrEmpty(name) ? property.Name : name);
                if (element != null)
                {
                    field.Text = element.Value;
                }
            }
        }
    }
}

namespace Sage.PL.Common.Metadata.API.Extensions
{
    /// <summary>
    /// XML helpers of the metadata forms.
    /// </summary>
    public static class XDocumentExtensions
    {
        /// <summary>
        /// The XML document of a text; an empty text gives an empty document.
        /// </summary>
        public static XDocument GetXDocument(this string xml)
        {
            return string.IsNullOrWhiteSpace(xml) ? new XDocument() : XDocument.Parse(xml);
        }

        public static bool HasElement(this XElement element, XName name)
        {
            return element.Element(name) != null;
        }
    }
}
