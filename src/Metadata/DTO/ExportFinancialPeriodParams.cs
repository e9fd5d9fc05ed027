/*
 * Holds the export-period dialog's data as wrapped properties: two period values backed by
 * dictionary wrappers and one boolean flag, each mapped to an XML element of the same name. Each
 * getter passes GetProp the property name and a factory lambda that builds the matching wrapper,
 * so the wrapper type and its setup live in this lambda.
 */
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using System.Xml.Serialization;

namespace Sage.PL.FK.Api.ViewLayer.Metadata.DTO;
public class ExportFinancialPeriodParams : ComplexTypeWrapper
{
    /// <summary>
    /// PeriodFrom and PeriodTo are given identical configuration strings, so both fields are set up
    /// alike; the string is opaque here and must be copied exactly if either field changes.
    /// </summary>
    [XmlElement("PeriodFrom")]
    public virtual IDictionaryTypeWrapper<string> PeriodFrom => GetProp<DictionaryTypeWrapper<string>>(nameof(PeriodFrom), () =>
        new DictionaryTypeWrapper<string>("PERhdGFSZWxhdGlvbiBEYXRhVHlwZT0iRktEaWN0aW9uYXJ5RWxlbWVudCIgRmllbGQ9IlNob3J0Y3V0Ij4NCiAgPEZpbHRlcnM+DQogICAgPFJlbGF0ZWREYXRhRmlsdGVyIERhdGFUeXBlPSJEaWN0aW9uYXJ5Ij5TaG9ydGN1dCBlcSAnT2tyZXN5IGJpZb+5Y2VnbyByb2t1IGZpbmFuc293ZWdvJzwvUmVsYXRlZERhdGFGaWx0ZXI+DQogICAgPEZpbHRlcj5Jc0FjdGl2ZSBlcSAndHJ1ZSc8L0ZpbHRlcj4NCiAgPC9GaWx0ZXJzPg0KICA8RGlzcGxheU1lbWJlcj5TaG9ydGN1dDwvRGlzcGxheU1lbWJlcj4NCjwvRGF0YVJlbGF0aW9uPg=="));

    [XmlElement("PeriodTo")]
    public virtual IDictionaryTypeWrapper<string> PeriodTo => GetProp<DictionaryTypeWrapper<string>>(nameof(PeriodTo), () =>
        new DictionaryTypeWrapper<string>("PERhdGFSZWxhdGlvbiBEYXRhVHlwZT0iRktEaWN0aW9uYXJ5RWxlbWVudCIgRmllbGQ9IlNob3J0Y3V0Ij4NCiAgPEZpbHRlcnM+DQogICAgPFJlbGF0ZWREYXRhRmlsdGVyIERhdGFUeXBlPSJEaWN0aW9uYXJ5Ij5TaG9ydGN1dCBlcSAnT2tyZXN5IGJpZb+5Y2VnbyByb2t1IGZpbmFuc293ZWdvJzwvUmVsYXRlZERhdGFGaWx0ZXI+DQogICAgPEZpbHRlcj5Jc0FjdGl2ZSBlcSAndHJ1ZSc8L0ZpbHRlcj4NCiAgPC9GaWx0ZXJzPg0KICA8RGlzcGxheU1lbWJlcj5TaG9ydGN1dDwvRGlzcGxheU1lbWJlcj4NCjwvRGF0YVJlbGF0aW9uPg=="));

    /// <summary>
    /// IncludeBuffer's wrapper is built without arguments, so it starts from whatever
    /// SimpleTypeWrapper&lt;bool&gt; gives by default.
    /// </summary>
    [XmlElement("IncludeBuffer")]
    public virtual ISimpleTypeWrapper<bool> IncludeBuffer => GetProp<SimpleTypeWrapper<bool>>(nameof(IncludeBuffer), () => new SimpleTypeWrapper<bool>());
}
