/*
 * Passes validation messages to the shared validation info window with an instruction to sort them
 * by message type, descending.
 */
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.Enums;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    public class FkApiValidationInfoUIService: IFkApiValidationInfoUIService
    {
        private readonly IValidationInfoUIService _validationInfoUIService;

        private readonly System.Action<Sage.PL.Common.Metadata.API.DTO.XPath> _changeFocus;
        private readonly System.Action<MessageResult> _validationInfoFinished;

        public FkApiValidationInfoUIService(IValidationInfoUIService validationInfoUIService)
        {                     
            _validationInfoUIService = validationInfoUIService;            
            // Both callbacks are empty and created once, so focus-change requests and the window's
            // closing result are ignored by this service.
            _changeFocus = (xPath) =>
            {
            };

            _validationInfoFinished = (result) =>
            {
            };
        }
        public void ShowValidationMessages(List<Common.Metadata.API.DTO.DataFieldMessage> validationMessages, string title)
        {
            _validationInfoUIService.Show(validationMessages, _changeFocus, _validationInfoFinished, true, title, MessagesSortOrder.SortByDataFieldMessageTypeDescending);
        }
    }
}
