// Stand-in for the host's dates (Sage.PL.App.Interfaces): today and the range of dates the database
// keeps (its smalldatetime range).
using System;

namespace Sage.PL.App.Interfaces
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
