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
}
