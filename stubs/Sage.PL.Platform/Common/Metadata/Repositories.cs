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
    }
}
