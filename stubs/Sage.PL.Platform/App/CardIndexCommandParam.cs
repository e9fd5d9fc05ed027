// Stand-in for the parameter of the host's card index commands (Sage.PL.App.Interfaces.DTO): the
// sources the command works on.
using System.Collections.Generic;

namespace Sage.PL.App.Interfaces.DTO
{
    public class CardIndexCommandParam
    {
        public List<object> Sources { get; } = new List<object>();

        public void AddSources(List<object> sources) => this.Sources.AddRange(sources);

        /// <summary>
        /// The sources, in place of those the parameter had.
        /// </summary>
        public void SetSources(IEnumerable<object> sources)
        {
            this.Sources.Clear();
            this.Sources.AddRange(sources);
        }
    }
}
