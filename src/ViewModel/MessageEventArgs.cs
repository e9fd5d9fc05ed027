/*
 * Carries a message text and an optional list of field messages to event handlers.
 */
using Sage.PL.Common.Metadata.API.DTO;
using System;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class MessageEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public List<DataFieldMessage> MessageList { get; private set; }

        public MessageEventArgs(string message, List<DataFieldMessage> messageList = null)
        {
            Message = message;
            // Stays null when the caller omits the list.
            MessageList = messageList;
        }
    }
}
