/*
 * Looks up declaration patterns in the shared company data. It finds the pattern in force for a
 * type and a "yyyy-MM" period, maps a pattern id back to its type or to one numbered field, and
 * turns field numbers into nullable values. A lookup that finds nothing returns 0,
 * DeclarationType.None or null.
 */
using System;
using System.Globalization;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Repositories.Declarations;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Wzory deklaracji z danych firmy
    /// </summary>
    public class DeclarationPatternsRepository : IDeclarationPatternsRepository
    {
        private readonly CompanyData companyData;

        public DeclarationPatternsRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public int ReadDeclarationPatternIdForPeriod(DeclarationType declarationType, string period)
        {
            // ParseExact accepts only the exact "yyyy-MM" form and throws FormatException
            // otherwise; the result is day 1 of that month at midnight, and that date is what gets
            // compared with the validity range.
            var date = DateTime.ParseExact(period, "yyyy-MM", CultureInfo.InvariantCulture);
            // DeclarationType.None never matches, so it gives 0. A null ValidTo leaves the pattern
            // open-ended, both bounds are inclusive, and if several patterns overlap, the first in
            // list order wins.
            return this.companyData.DeclarationPatterns.FirstOrDefault(p => declarationType != DeclarationType.None && p.Type == declarationType
                && p.ValidFrom <= date && (p.ValidTo == null || date <= p.ValidTo))?.Id ?? 0;
        }

        public DeclarationType ReadDeclarationType(int declarationPatternId)
        {
            return this.companyData.DeclarationPatterns.FirstOrDefault(p => p.Id == declarationPatternId)?.Type ?? DeclarationType.None;
        }

        public DeclarationPatternField ReadDeclarationField(int declarationPatternId, int field)
        {
            return this.companyData.DeclarationPatterns.FirstOrDefault(p => p.Id == declarationPatternId)?.Fields.FirstOrDefault(f => f.Number == field);
        }

        public int? ConvertDeclarationField(int field, bool emptyAsNull)
        {
            // Only a zero field with emptyAsNull set becomes null; zero without the flag, and
            // every other number, is returned unchanged.
            return field == 0 && emptyAsNull ? (int?)null : field;
        }
    }
}
