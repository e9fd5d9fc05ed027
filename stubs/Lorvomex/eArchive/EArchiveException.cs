// Stand-in for the maker's KSeF e-archive (Lorvomex.PL.Common.eArchive.API.Exceptions): its errors.
using System;

namespace Lorvomex.PL.Common.eArchive.API.Exceptions
{
    public class EArchiveException : Exception
    {
        public EArchiveException(string message, bool hasCloudResponseError = false) : base(message)
        {
            this.HasCloudResponseError = hasCloudResponseError;
        }

        /// <summary>
        /// Whether the cloud answered with an error.
        /// </summary>
        public bool HasCloudResponseError { get; }
    }

    /// <summary>
    /// The e-archive is not set up for the company.
    /// </summary>
    public class BadConfigurationException : Exception
    {
        public BadConfigurationException(string message) : base(message)
        {
        }
    }
}
