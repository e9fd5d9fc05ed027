/*
 * Serves EDP categories from the company data. It returns them as flat lists linked by parent id
 * for building trees, as id-name pairs of entry categories, and as mappings to and from
 * declaration types. A category counts as a group when some other category names it as parent, and
 * only non-group categories are offered as entry categories.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.BusinessLayer.Repositories
{
    /// <summary>
    /// Kategorie EDP z danych firmy; grupa to kategoria, którą inne wskazują jako nadrzędną
    /// </summary>
    public class EDPCategoriesRepository : IEDPCategoriesRepository
    {
        private readonly CompanyData companyData;

        public EDPCategoriesRepository(CompanyData companyData)
        {
            this.companyData = companyData;
        }

        public EDPCategory ReadEDPCategoryFromValue(int categoryId)
        {
            // Plain cast: any int is accepted, including values with no named member in the enum.
            return (EDPCategory)categoryId;
        }

        public List<HierarchicalDataDTO> ReadAllEDPCategoriesHierarchically()
        {
            return ToTree(this.companyData.EDPCategories);
        }

        public List<KeyValueDTO> ReadAllEDPEntryCategory()
        {
            // IsCategoryGroup scans the whole list once per category, so this grows quadratically
            // with the number of categories.
            return this.companyData.EDPCategories.Where(c => !this.IsCategoryGroup(c.Id)).Select(c => new KeyValueDTO { Id = c.Id, Name = c.Name }).ToList();
        }

        public List<HierarchicalDataDTO> ReadEDPCategoriesFromParent(CategoryGroups group)
        {
            // Only direct children of the group are returned, not deeper descendants.
            return ToTree(this.companyData.EDPCategories.Where(c => c.ParentId == (int)group));
        }

        public List<HierarchicalDataDTO> ReadEDPCategoryFromValues(List<string> categoryIds)
        {
            // Ids are compared in their default ToString form, so "07" or " 7" does not match
            // category 7.
            return ToTree(this.companyData.EDPCategories.Where(c => categoryIds.Contains(c.Id.ToString())));
        }

        public bool IsCategoryGroup(int categoryId)
        {
            // Id 0 is never a group, even if categories have ParentId 0.
            return this.companyData.EDPCategories.Any(c => c.ParentId == categoryId && categoryId != 0);
        }

        public DeclarationType ReadDeclarationTypeCategory(int categoryId)
        {
            // An unknown id gives DeclarationType.None.
            return this.companyData.EDPCategories.FirstOrDefault(c => c.Id == categoryId)?.DeclarationType ?? DeclarationType.None;
        }

        public int ReadCategoryFromDeclarationType(DeclarationType declarationType)
        {
            // Takes the first category in list order with that type; None, or a type no category
            // has, gives 0.
            return this.companyData.EDPCategories.FirstOrDefault(c => declarationType != DeclarationType.None && c.DeclarationType == declarationType)?.Id ?? 0;
        }

        private static List<HierarchicalDataDTO> ToTree(IEnumerable<EDPCategoryDTO> categories)
        {
            // No nesting is built: id, parent id and name are copied so the consumer can assemble
            // the tree itself.
            return categories.Select(c => new HierarchicalDataDTO { ID = c.Id, ParentID = c.ParentId, Name = c.Name }).ToList();
        }
    }
}
