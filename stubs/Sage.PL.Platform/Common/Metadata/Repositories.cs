// Stand-in for the host platform's metadata repositories and data helpers
// (Sage.PL.Common.Metadata.API): dictionaries kept in memory and values read from a form's data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Sage.PL.Common.Metadata.API.Repositories
{
    /// <summary>
    /// An entry of a dictionary the forms choose from.
    /// </summary>
    public class DictionaryElement
    {
        public int Id { get; set; }

        public string Shortcut { get; set; }

        public string Title { get; set; }

        public int DictionaryId { get; set; }

        public string Description { get; set; }

        public string AccountNo { get; set; }

        /// <summary>
        /// More values of the entry, by name.
        /// </summary>
        public ExAttribute[] ExtendedAttributes { get; set; }
    }

    /// <summary>
    /// A named value of a dictionary entry.
    /// </summary>
    public class ExAttribute
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Dictionaries of the forms, kept in memory by name.
    /// </summary>
    public interface IMemoryElementsRepository
    {
        void CreateOrUpdateDictionary(string name, List<DictionaryElement> elements);
    }

    public class MemoryElementsRepository : IMemoryElementsRepository
    {
        public Dictionary<string, List<DictionaryElement>> Dictionaries { get; } = new Dictionary<string, List<DictionaryElement>>();

        public void CreateOrUpdateDictionary(string name, List<DictionaryElement> elements)
        {
            lock (this.Dictionaries)
            {
                this.Dictionaries[name] = elements;
            }
        }
    }
}

namespace Sage.PL.Common.Metadata.API.Services
{
    /// <summary>
    /// Reads values of a form's data.
    /// </summary>
    public interface IDataToValuesService
    {
        /// <summary>
        /// The value of the element at the path, converted to the type; null when there is no such element.
        /// </summary>
        object GetValueByXPath(XDocument data, string xPath, Type type);

        object GetValueByXPath(string data, string xPath, Type type);

        /// <summary>
        /// Sets the value of the element at the path, when there is one.
        /// </summary>
        void SetValueByXPath(XDocument data, string xPath, string value);
    }

    /// <summary>
    /// Creates a form's data.
    /// </summary>
    public interface IXmlCreationService
    {
        /// <summary>
        /// The data that a form of the data metadata starts with: its elements and default values, without the type attributes.
        /// </summary>
        XDocument GetInitialDataFromXml(string dataMetadata);
    }

    public class XmlCreationService : IXmlCreationService
    {
        public XDocument GetInitialDataFromXml(string dataMetadata)
        {
            XDocument data = XDocument.Parse(dataMetadata);
            foreach (XElement element in data.Descendants())
            {
                element.RemoveAttributes();
            }

            return data;
        }
    }

    public class DataToValuesService : IDataToValuesService
    {
        public object GetValueByXPath(XDocument data, string xPath, Type type)
        {
            XElement element = data.XPathSelectElement(xPath);
            if (element == null)
                return null;

            return type == typeof(string) ? element.Value : Convert.ChangeType(element.Value, type, CultureInfo.InvariantCulture);
        }

        public object GetValueByXPath(string data, string xPath, Type type) => this.GetValueByXPath(XDocument.Parse(data), xPath, type);

        public void SetValueByXPath(XDocument data, string xPath, string value)
        {
            XElement element = data.XPathSelectElement(xPath);
            if (element != null)
                element.Value = value;
        }
    }
}
