// Stand-in for the maker's KSeF e-archive (Lorvomex.PL.Common.eArchive.API.Tools): the environment
// data shown with a cloud error.
using System;

namespace Lorvomex.PL.Common.eArchive.API.Tools
{
    /// <summary>
    /// Holds the company's tax number, environment ids, time and user; ToString gives each a
    /// labelled line.
    /// </summary>
    public class EArchiveExceptionInfo
    {
        private readonly string companyNip;
        private readonly string companyEnvironmentId;
        private readonly string organizationEnvironmentId;
        private readonly DateTime time;
        private readonly string userName;

        public EArchiveExceptionInfo(string companyNip, string companyEnvironmentId, string organizationEnvironmentId, DateTime time, string userName)
        {
            this.companyNip = companyNip;
            this.companyEnvironmentId = companyEnvironmentId;
            this.organizationEnvironmentId = organizationEnvironmentId;
            this.time = time;
            this.userName = userName;
        }

        public override string ToString()
            => $"NIP firmy: {this.companyNip}\nŚrodowisko firmy: {this.companyEnvironmentId}\nŚrodowisko organizacji: {this.organizationEnvironmentId}\nCzas: {this.time:yyyy-MM-dd HH:mm:ss}\nUżytkownik: {this.userName}";
    }
}
