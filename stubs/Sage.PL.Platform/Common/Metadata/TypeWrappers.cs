// Stand-in for the host platform's metadata DTO wrappers: typed fields of a metadata form that
// carry their value and the errors added to them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Sage.PL.Common.Metadata.API.Services
{
    /// <summary>
    /// One field of a metadata DTO.
    /// </summary>
    public interface ITypeWrapper
    {
        IList<string> Errors { get; }

        void AddError(string error);

        /// <summary>
        /// The field's value as it is written in the form's XML data.
        /// </summary>
        string Text { get; set; }
    }

    public interface ISimpleTypeWrapper<T> : ITypeWrapper
    {
        T Value { get; set; }

        T GetValue();
    }

    public interface IDictionaryTypeWrapper<T> : ISimpleTypeWrapper<T>
    {
    }

    /// <summary>
    /// A DTO made of named fields.
    /// </summary>
    public interface IComplexTypeWrapper
    {
        /// <summary>
        /// The fields made so far, by the names of their elements.
        /// </summary>
        IDictionary<string, ITypeWrapper> Fields { get; }

        /// <summary>
        /// The XML element the DTO was made from.
        /// </summary>
        XElement Element { get; set; }

        /// <summary>
        /// The DTO's XML data: its element with the fields' current values.
        /// </summary>
        string Xml { get; }
    }
}

namespace Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools
{
    using Sage.PL.Common.Metadata.API.Services;

    /// <summary>
    /// A field of a simple type; its text is converted with the invariant culture.
    /// </summary>
    public class SimpleTypeWrapper<T> : ISimpleTypeWrapper<T>
    {
        public T Value { get; set; }

        public T GetValue() => this.Value;

        public IList<string> Errors { get; } = new List<string>();

        public void AddError(string error)
        {
            this.Errors.Add(error);
        }

        public string Text
        {
            get
            {
                object value = this.Value;
                switch (value)
                {
                    case null:
                        return string.Empty;
                    case bool b:
                        return b ? "true" : "false";
                    case DateTime d:
                        return d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    case IFormattable f:
                        return f.ToString(null, CultureInfo.InvariantCulture);
                    default:
                        return value.ToString();
                }
            }

            set
            {
                this.Value = Parse(value);
            }
        }

        private static T Parse(string text)
        {
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
                return (T)(object)(text ?? string.Empty);
            if (string.IsNullOrWhiteSpace(text))
                return default(T);

            text = text.Trim();
            object value;
            if (type == typeof(bool))
                value = text == "1" || bool.Parse(text);
            else if (type == typeof(DateTime))
                value = DateTime.Parse(text, CultureInfo.InvariantCulture);
            else if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
                value = Convert.ChangeType(text.Replace(',', '.'), type, CultureInfo.InvariantCulture);
            else if (type.IsEnum)
                value = Enum.Parse(type, text, true);
            else
                value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            return (T)value;
        }
    }

    /// <summary>
    /// A field whose value is chosen from a dictionary described by a data relation.
    /// </summary>
    public class DictionaryTypeWrapper<T> : SimpleTypeWrapper<T>, IDictionaryTypeWrapper<T>
    {
        public DictionaryTypeWrapper(string dataRelation)
        {
        }
    }

    /// <summary>
    /// Base of the metadata DTOs: each field is made on first access and kept under its name.
    /// </summary>
    public abstract class ComplexTypeWrapper : IComplexTypeWrapper
    {
        public IDictionary<string, ITypeWrapper> Fields { get; } = new Dictionary<string, ITypeWrapper>();

        public XElement Element { get; set; }

        public string Xml
        {
            get
            {
                var element = new XElement(this.Element ?? new XElement(this.GetType().Name));
                foreach (var pair in this.Fields)
                {
                    element.SetElementValue(pair.Key, pair.Value.Text);
                }

                return element.ToString();
            }
        }

        protected TWrapper GetProp<TWrapper>(string name, Func<TWrapper> create) where TWrapper : ITypeWrapper
        {
            if (!this.Fields.TryGetValue(name, out ITypeWrapper field))
            {
                field = create();
                this.Fields[name] = field;
            }

            return (TWrapper)field;
        }
    }
}

namespace Sage.PL.Common.Metadata.API.Services
{
    /// <summary>
    /// Base of the flat row forms of a metadata DTO.
    /// </summary>
    public abstract class LightDataRow
    {
    }
}
