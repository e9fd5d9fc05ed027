// Stand-in for the host's clock (Sage.PL.Common.Interfaces); the host hands it in: today and the
// range of dates the database keeps (its smalldatetime range).
using System;

namespace Sage.PL.Common.Interfaces
{
    public interface IDateTimeProvider
    {
        DateTime Now { get; }

        DateTime Minimum { get; }

        DateTime Maximium { get; }
    }

    public class DateTimeProvider : IDateTimeProvider
    {
        public DateTime Now => DateTime.Now;

        public DateTime Minimum { get; set; } = new DateTime(1900, 1, 1);

        public DateTime Maximium { get; set; } = new DateTime(2079, 6, 6);
    }
}
