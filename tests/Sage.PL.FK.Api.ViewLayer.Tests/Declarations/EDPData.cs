/*
 * Builds the company data that the declaration and EDP tests share. It takes the base test data
 * and adds two declarations, one pattern with fields under different rules, a two-level category
 * tree, three EDP entries and a contractor. The expected ids and amounts in
 * DeclarationsCardIndexTests and EDPEntriesTests follow from the values set here. A change here
 * therefore shifts their assertions.
 */
using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.BusinessLayer.Repositories;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories.Contractors;
using Sage.PL.FK.Api.Interfaces.Repositories.Declarations;

namespace Sage.PL.FK.Api.ViewLayer.Tests.Declarations
{
    /// <summary>
    /// The test host's company data with declarations, their patterns, EDP categories and entries.
    /// </summary>
    internal static class EDPData
    {
        /// <summary>
        /// Pattern 1 (from 2025): field 10 takes entries, 12 is calculated, 14 is forbidden, 20 takes categories 30 and 31.
        /// Entries 1 and 2 are exchange-rate differences of records 3 and 5 (5 is in the buffer); entry 3 goes to field 10.
        /// </summary>
        public static CompanyData Data()
        {
            // Extends TestHost.Data instead of starting empty, so the accounting records the
            // entries point to by IdForSettlement come from the base data.
            var data = TestHost.Data();
            // Declaration 1's period lies in the year before the pattern starts and declaration
            // 2's in the current year; the card index tests expect only 2 under the current-year
            // period filter.
            data.Declarations.AddRange(new[]
            {
                new DeclarationsCardIndexDTO { Id = 1, PatternDeclarationName = "CIT-8", Period = "2024", PeriodDate = new DateTime(2024, 1, 1) },
                new DeclarationsCardIndexDTO { Id = 2, PatternDeclarationName = "VAT-7", Period = "2025-02", PeriodDate = new DateTime(2025, 2, 1) }
            });
            // ValidFrom sets the pattern's start: a record dated earlier finds no declaration,
            // which the NoDeclaration check relies on.
            data.DeclarationPatterns.Add(new DeclarationPattern
            {
                Id = 1, Type = DeclarationType.Count_P9R, ValidFrom = new DateTime(2025, 1, 1),
                Fields = new List<DeclarationPatternField>
                {
                    new DeclarationPatternField { Number = 10 }, new DeclarationPatternField { Number = 12, Calculated = true },
                    new DeclarationPatternField { Number = 14, Forbidden = true },
                    new DeclarationPatternField { Number = 20, ExtendedProperties = "<Categories><EDPCategory>30</EDPCategory><EDPCategory>31</EDPCategory></Categories>" }
                }
            });
            // The two negative ids are parents of the others through ParentId; only category 2
            // carries the pattern's declaration type, and 30 and 31 are the ones field 20 admits.
            data.EDPCategories.AddRange(new[]
            {
                new EDPCategoryDTO { Id = -1, Name = "Podatek dochodowy" },
                new EDPCategoryDTO { Id = 2, ParentId = -1, Name = "Zaliczka na podatek", DeclarationType = DeclarationType.Count_P9R },
                new EDPCategoryDTO { Id = 4, ParentId = -1, Name = "Różnice kursowe podatkowe" },
                new EDPCategoryDTO { Id = -3, Name = "Estoński CIT" },
                new EDPCategoryDTO { Id = 30, ParentId = -3, Name = "Zaliczka" },
                new EDPCategoryDTO { Id = 31, ParentId = -3, Name = "Dochód" }
            });
            // Entries 1 and 2 give 40 and -8 and entry 3 gives 500, so all net values sum to 532
            // and the first two to 32; only entry 3 has an automatic amount, 480. Entry 3 stores
            // category 2 but field 20, which admits only 30 and 31.
            data.EDPEntries.AddRange(new[]
            {
                new EDPEntryCardIndexDTO { Id = 1, PeriodDate = new DateTime(2025, 2, 1), Amount = 40m, CategoryId = 4, DocumentNumber = "PK 3", IdForSettlement = 3, StatusId = 1 },
                new EDPEntryCardIndexDTO { Id = 2, PeriodDate = new DateTime(2025, 3, 1), Amount = -8m, CategoryId = 4, DocumentNumber = "PK 5", IdForSettlement = 5, StatusId = 1 },
                new EDPEntryCardIndexDTO
                {
                    Id = 3, PeriodDate = new DateTime(2025, 3, 1), Amount = 500m, AutomaticallyCalculatedAmount = 480d, CategoryId = 2, DeclarationId = 1, DeclarationField = 20,
                    StatusId = (int)EDPStatus.WpisDoZeznania, DocumentId = 7, ContractorId = 1, ContractorName = "Północ"
                }
            });
            // Contractor 2 is the one picked in the edit window; its EU evidence number is what
            // ContractorNIP is expected to show.
            data.Contractors.Add(new Contractor { Id = 2, Name = "Nordhandel GmbH", Vies = true, EvidenceNumberUE = "DE123456789" });
            return data;
        }
    }
}
