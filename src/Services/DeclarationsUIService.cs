/*
 * Decides whether a declaration may be linked. It reads the declaration by id, then compares its
 * public properties, by reflection, with each quoted equality found in the link filter text. On
 * failure it shows an error message and returns false.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    /// <summary>
    /// Operacje okien na deklaracjach
    /// </summary>
    public class DeclarationsUIService : IDeclarationsUIService
    {
        private readonly IDeclarationsService declarationsService;
        private readonly IShowMessage showMessage;

        public DeclarationsUIService(IDeclarationsService declarationsService, IShowMessage showMessage)
        {
            this.declarationsService = declarationsService;
            this.showMessage = showMessage;
        }

        /// <summary>
        /// Deklaracja musi istnieć i spełniać każde porównanie "[Pole] = 'wartość'" warunków powiązania
        /// </summary>
        public bool ValidateDeclarationUse(int declarationId, string linkFilterCriteria)
        {
            var declaration = this.declarationsService.ReadDeclaration(declarationId);
            // Each match yields a property name and a quoted value with doubled quotes unescaped.
            // For example, "[Kind] = 'A''B'" requires declaration.Kind.ToString() to equal "A'B".
            // Null or empty criteria give no matches, so only existence is checked. A missing
            // property or a null property value fails the comparison.
            bool valid = declaration != null && Regex.Matches(linkFilterCriteria ?? string.Empty, @"\[(\w+)\]\s*=\s*'((?:[^']|'')*)'").Cast<Match>()
                .All(m => declaration.GetType().GetProperty(m.Groups[1].Value)?.GetValue(declaration)?.ToString() == m.Groups[2].Value.Replace("''", "'"));
            if (!valid)
            {
                this.showMessage.ShowError("Wybranej deklaracji nie można powiązać.", "Powiązanie deklaracji");
            }

            return valid;
        }
    }
}
