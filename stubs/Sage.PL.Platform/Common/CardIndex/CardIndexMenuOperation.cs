// Stand-in for the host's card index menu operation (Sage.PL.Common.Application.ViewModels.CardIndex):
// an item of a card index's context menu with its command, hot key and sub-items.
using System.Collections.Generic;
using System.Windows.Input;

namespace Sage.PL.Common.Application.ViewModels.CardIndex
{
    public class CardIndexMenuOperation
    {
        public string HeaderInfo { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// 0 for an item of the menu, 1 for an item of a sub-menu.
        /// </summary>
        public int SecondLevel { get; set; }

        public List<CardIndexMenuOperation> CardIndexMenuOperations { get; set; }

        public string InputGestureText { get; set; }

        public KeyGesture HotKey { get; set; }

        public ICommand Command { get; set; }
    }
}
