// Stand-in for the host's company data printed in report headers (Sage.PL.Common.Interfaces): it
// returns the lines it is given.
using System;
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces
{
    public interface IPrintContextDataSource
    {
        /// <summary>
        /// The company's lines on the date: name, address, tax number.
        /// </summary>
        List<string> GetCompanyData(DateTime date);
    }

    public class PrintContextDataSource : IPrintContextDataSource
    {
        public List<string> CompanyData { get; set; } = new List<string>();

        public List<string> GetCompanyData(DateTime date) => this.CompanyData;
    }
}
