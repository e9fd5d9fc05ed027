/*
 * Carries the parameters of a per-month account-turnovers window and is built like
 * AccountingTurnoverParameters: each property returns the wrapper that GetProp yields for its
 * nameof key, with a factory for an empty wrapper. It has no Kind element and has
 * OpenFromTurnovers instead of OpenFromRecords. It does not derive from that class, so a member
 * added there does not appear here.
 */
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using System;
using System.Xml.Serialization;

namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Parametry okna obrotów konta w miesiącach
    /// </summary>
    public class AccountingTurnoverPerMonthParameters : ComplexTypeWrapper
    {
        [XmlElement("Uid")]
        public virtual ISimpleTypeWrapper<string> Uid => GetProp<SimpleTypeWrapper<string>>(nameof(Uid), () => new SimpleTypeWrapper<string>());

        [XmlElement("Account")]
        public virtual ISimpleTypeWrapper<string> Account => GetProp<SimpleTypeWrapper<string>>(nameof(Account), () => new SimpleTypeWrapper<string>());

        /// <summary>
        /// PeriodFrom and PeriodTo are separate DateTime wrappers; nothing in this class relates
        /// them to each other or orders them.
        /// </summary>
        [XmlElement("PeriodFrom")]
        public virtual ISimpleTypeWrapper<DateTime> PeriodFrom => GetProp<SimpleTypeWrapper<DateTime>>(nameof(PeriodFrom), () => new SimpleTypeWrapper<DateTime>());

        [XmlElement("PeriodTo")]
        public virtual ISimpleTypeWrapper<DateTime> PeriodTo => GetProp<SimpleTypeWrapper<DateTime>>(nameof(PeriodTo), () => new SimpleTypeWrapper<DateTime>());

        [XmlElement("Buffer")]
        public virtual ISimpleTypeWrapper<bool> Buffer => GetProp<SimpleTypeWrapper<bool>>(nameof(Buffer), () => new SimpleTypeWrapper<bool>());

        [XmlElement("IncludeBO")]
        public virtual ISimpleTypeWrapper<bool> IncludeBO => GetProp<SimpleTypeWrapper<bool>>(nameof(IncludeBO), () => new SimpleTypeWrapper<bool>());

        [XmlElement("OffBalanceAccounts")]
        public virtual ISimpleTypeWrapper<bool> OffBalanceAccounts => GetProp<SimpleTypeWrapper<bool>>(nameof(OffBalanceAccounts), () => new SimpleTypeWrapper<bool>());

        [XmlElement("YearEndTransfer")]
        public virtual ISimpleTypeWrapper<bool> YearEndTransfer => GetProp<SimpleTypeWrapper<bool>>(nameof(YearEndTransfer), () => new SimpleTypeWrapper<bool>());

        /// <summary>
        /// EXTCurrency is a string wrapper, so the currency is passed on as text.
        /// </summary>
        [XmlElement("EXTCurrency")]
        public virtual ISimpleTypeWrapper<string> EXTCurrency => GetProp<SimpleTypeWrapper<string>>(nameof(EXTCurrency), () => new SimpleTypeWrapper<string>());

        /// <summary>
        /// The XML element name is a literal and matches the nameof key only while both are kept
        /// the same by hand.
        /// </summary>
        [XmlElement("OpenFromTurnovers")]
        public virtual ISimpleTypeWrapper<bool> OpenFromTurnovers => GetProp<SimpleTypeWrapper<bool>>(nameof(OpenFromTurnovers), () => new SimpleTypeWrapper<bool>());
    }
}
