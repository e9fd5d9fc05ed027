// Stand-in for the host's card index command parameter (Sage.PL.App.Interfaces.DTO): the elements a
// command of a card index runs on.
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.App.Interfaces.DTO
{
    public class CardIndexCommandParam
    {
        public IList<object> Sources { get; private set; } = new List<object>();

        public void SetSources(IEnumerable<object> sources)
        {
            this.Sources = sources.ToList();
        }
    }
}
