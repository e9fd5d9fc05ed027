/*
 * Declares one call that shows a list of FK validation field messages in a window under the given
 * title.
 */
using System.Collections.Generic;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Okno komunikatów walidacji FK
    /// </summary>
    public interface IFkApiValidationInfoUIService
    {
        void ShowValidationMessages(List<DataFieldMessage> validationMessages, string title);
    }
}
