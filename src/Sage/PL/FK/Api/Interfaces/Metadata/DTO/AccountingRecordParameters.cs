/*
 * Holds the parameters of the accounting-records window as a metadata complex type. These are the
 * window Uid, account, date text, period and amount ranges, and display switches. Each one maps to
 * an XML element with the property's own name. Every property reads its value through GetProp
 * keyed by nameof and passes a factory for an empty wrapper. The GetProp key, the XmlElement name
 * and the property name therefore match.
 */
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using System;
using System.Xml.Serialization;

namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Parametry okna zapisów na kontach
    /// </summary>
    public class AccountingRecordParameters : ComplexTypeWrapper
    {
        /// <summary>
        /// Renaming a property or its XmlElement changes the GetProp key or the XML element name,
        /// so parameters saved under the old name no longer fill it.
        /// </summary>
        [XmlElement("Uid")]
        public virtual ISimpleTypeWrapper<string> Uid => GetProp<SimpleTypeWrapper<string>>(nameof(Uid), () => new SimpleTypeWrapper<string>());

        [XmlElement("Account")]
        public virtual ISimpleTypeWrapper<string> Account => GetProp<SimpleTypeWrapper<string>>(nameof(Account), () => new SimpleTypeWrapper<string>());

        /// <summary>
        /// Date is text while PeriodFrom and PeriodTo are DateTime, so Date is carried as given
        /// rather than as a date value.
        /// </summary>
        [XmlElement("Date")]
        public virtual ISimpleTypeWrapper<string> Date => GetProp<SimpleTypeWrapper<string>>(nameof(Date), () => new SimpleTypeWrapper<string>());

        /// <summary>
        /// PeriodFrom/PeriodTo and AmountFrom/AmountTo form ranges; this type does not check that
        /// From is not after To.
        /// </summary>
        [XmlElement("PeriodFrom")]
        public virtual ISimpleTypeWrapper<DateTime> PeriodFrom => GetProp<SimpleTypeWrapper<DateTime>>(nameof(PeriodFrom), () => new SimpleTypeWrapper<DateTime>());

        [XmlElement("PeriodTo")]
        public virtual ISimpleTypeWrapper<DateTime> PeriodTo => GetProp<SimpleTypeWrapper<DateTime>>(nameof(PeriodTo), () => new SimpleTypeWrapper<DateTime>());

        [XmlElement("AmountFrom")]
        public virtual ISimpleTypeWrapper<decimal> AmountFrom => GetProp<SimpleTypeWrapper<decimal>>(nameof(AmountFrom), () => new SimpleTypeWrapper<decimal>());

        [XmlElement("AmountTo")]
        public virtual ISimpleTypeWrapper<decimal> AmountTo => GetProp<SimpleTypeWrapper<decimal>>(nameof(AmountTo), () => new SimpleTypeWrapper<decimal>());

        [XmlElement("Buffer")]
        public virtual ISimpleTypeWrapper<bool> Buffer => GetProp<SimpleTypeWrapper<bool>>(nameof(Buffer), () => new SimpleTypeWrapper<bool>());

        [XmlElement("AddAmountsAccountedForFinancialResultAccount")]
        public virtual ISimpleTypeWrapper<bool> AddAmountsAccountedForFinancialResultAccount => GetProp<SimpleTypeWrapper<bool>>(nameof(AddAmountsAccountedForFinancialResultAccount), () => new SimpleTypeWrapper<bool>());

        [XmlElement("ShowComponentsBO")]
        public virtual ISimpleTypeWrapper<bool> ShowComponentsBO => GetProp<SimpleTypeWrapper<bool>>(nameof(ShowComponentsBO), () => new SimpleTypeWrapper<bool>());

        [XmlElement("ShowOffsetAccounts")]
        public virtual ISimpleTypeWrapper<bool> ShowOffsetAccounts => GetProp<SimpleTypeWrapper<bool>>(nameof(ShowOffsetAccounts), () => new SimpleTypeWrapper<bool>());

        [XmlElement("ShowRecordFeatures")]
        public virtual ISimpleTypeWrapper<bool> ShowRecordFeatures => GetProp<SimpleTypeWrapper<bool>>(nameof(ShowRecordFeatures), () => new SimpleTypeWrapper<bool>());

        [XmlElement("YearEndTransfer")]
        public virtual ISimpleTypeWrapper<bool> YearEndTransfer => GetProp<SimpleTypeWrapper<bool>>(nameof(YearEndTransfer), () => new SimpleTypeWrapper<bool>());

        /// <summary>
        /// The name follows the "EXT" + key form that AddExternalParameterTo documents for external
        /// window parameters, here with the key Currency.
        /// </summary>
        [XmlElement("EXTCurrency")]
        public virtual ISimpleTypeWrapper<string> EXTCurrency => GetProp<SimpleTypeWrapper<string>>(nameof(EXTCurrency), () => new SimpleTypeWrapper<string>());

        [XmlElement("OpenFromTurnovers")]
        public virtual ISimpleTypeWrapper<bool> OpenFromTurnovers => GetProp<SimpleTypeWrapper<bool>>(nameof(OpenFromTurnovers), () => new SimpleTypeWrapper<bool>());
    }
}
