using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Enums;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Kategorie wpisów EDP i ich grupy
    /// </summary>
    public interface IEDPCategoriesRepository
    {
        EDPCategory ReadEDPCategoryFromValue(int categoryId);

        /// <summary>
        /// Wszystkie kategorie i grupy jako drzewo (grupy z identyfikatorem ujemnym)
        /// </summary>
        List<HierarchicalDataDTO> ReadAllEDPCategoriesHierarchically();

        /// <summary>
        /// Kategorie wpisów (bez grup)
        /// </summary>
        List<KeyValueDTO> ReadAllEDPEntryCategory();

        /// <summary>
        /// Kategorie grupy
        /// </summary>
        List<HierarchicalDataDTO> ReadEDPCategoriesFromParent(CategoryGroups group);

        /// <summary>
        /// Kategorie o podanych identyfikatorach
        /// </summary>
        List<HierarchicalDataDTO> ReadEDPCategoryFromValues(List<string> categoryIds);

        /// <summary>
        /// Czy identyfikator jest grupą kategorii (ma kategorie podrzędne)
        /// </summary>
        bool IsCategoryGroup(int categoryId);

        /// <summary>
        /// Rodzaj deklaracji, do której trafiają wpisy kategorii
        /// </summary>
        DeclarationType ReadDeclarationTypeCategory(int categoryId);

        /// <summary>
        /// Kategoria wpisów do deklaracji rodzaju; 0 gdy żadna
        /// </summary>
        int ReadCategoryFromDeclarationType(DeclarationType declarationType);
    }
}
