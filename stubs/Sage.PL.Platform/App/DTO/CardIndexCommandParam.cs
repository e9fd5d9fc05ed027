// Stand-in for the host platform's command context (Sage.PL.App.Interfaces.DTO): what a command of
// a card index runs on (the grid, the card index view, the view).
using System.Collections.Generic;

namespace Sage.PL.App.Interfaces.DTO
{
    public class CardIndexCommandParam
    {
        public List<object> Sources { get; private set; } = new List<object>();

        public void SetSources(List<object> sources)
        {
            this.Sources = sources;
        }
    }
}
