// Stand-in for the host platform's metadata DTO factory: builds a DTO from a form's XML data or
// from its data metadata, and turns it back into an operation's result.
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using Sage.PL.Common.Metadata.API.DTO;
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

        /// <summary>
        /// A DTO of the operation's data: of the element at its DataXPath, or of the whole data when <paramref name="fromRoot"/> is set.
        /// </summary>
        T Create<T>(ExecuteOperationArgs operationArgs, bool fromRoot = false) where T : IComplexTypeWrapper, new();

        /// <summary>
        /// A DTO with the default values of the data metadata (the data's elements with their default text).
        /// </summary>
        T CreateFromMetadata<T>(string dataMetadata) where T : IComplexTypeWrapper, new();

        /// <summary>
        /// The operation's result: the DTO's data and the errors added to its fields.
        /// </summary>
        OperationResult GetResult(IComplexTypeWrapper dto, ExecuteOperationArgs operationArgs);
    }

    public class MetadataDTOFactory : IMetadataDTOFactory
    {
        public T CreateFromData<T>(string data) where T : IComplexTypeWrapper, new()
        {
            return Create<T>(data.GetXDocument().Root);
        }

        public T Create<T>(ExecuteOperationArgs operationArgs, bool fromRoot = false) where T : IComplexTypeWrapper, new()
        {
            XElement root = operationArgs.Data.GetXDocument().Root;
            XElement element = fromRoot || root == null ? root : FindElement(root, operationArgs.DataXPath) ?? root;
            return Create<T>(element);
        }

        public T CreateFromMetadata<T>(string dataMetadata) where T : IComplexTypeWrapper, new()
        {
            XElement root = dataMetadata.GetXDocument().Root;
            foreach (XElement element in root?.DescendantsAndSelf() ?? Enumerable.Empty<XElement>())
            {
                element.RemoveAttributes();
            }

            return Create<T>(root);
        }

        public OperationResult GetResult(IComplexTypeWrapper dto, ExecuteOperationArgs operationArgs)
        {
            var result = new OperationResult(operationArgs) { ResultData = dto.Xml };
            string rootPath = XPathExtensions.JoinWithRoot(dto.Element?.Name.LocalName ?? dto.GetType().Name);
            foreach (var field in dto.Fields.Where(f => f.Value.Errors.Any()))
            {
                result.Errors[XPathExtensions.Join(rootPath, field.Key)] = field.Value.Errors.ToList();
            }

            return result;
        }

        private static XElement FindElement(XElement root, string xPath)
        {
            var names = (xPath ?? string.Empty).Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (names.Length == 0 || names[0] != root.Name.LocalName)
                return null;

            XElement element = root;
            foreach (string name in names.Skip(1))
            {
                element = element?.Element(name);
            }

            return element;
        }

        /// <summary>
        /// Sets each field from the element named by its XmlElement attribute, or by the property.
        /// </summary>
        private static T Create<T>(XElement element) where T : IComplexTypeWrapper, new()
        {
            var dto = new T();
            dto.Element = element == null ? new XElement(typeof(T).Name) : new XElement(element);
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(p => typeof(ITypeWrapper).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0))
            {
                string name = property.GetCustomAttributes<XmlElementAttribute>().FirstOrDefault()?.ElementName;
                var field = (ITypeWrapper)property.GetValue(dto);
                XElement value = dto.Element.Element(string.IsNullOrEmpty(name) ? property.Name : name);
                if (value != null)
                {
                    field.Text = value.Value;
                }
            }

            return dto;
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
