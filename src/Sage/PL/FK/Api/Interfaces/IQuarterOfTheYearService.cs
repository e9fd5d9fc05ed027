using System;

namespace Sage.PL.FK.Api.Interfaces
{
    /// <summary>
    /// Kwartały roku
    /// </summary>
    public interface IQuarterOfTheYearService
    {
        /// <summary>
        /// Pierwszy dzień kwartału, w którym leży data
        /// </summary>
        DateTime GetQuarterBeginDate(DateTime date);
    }
}
