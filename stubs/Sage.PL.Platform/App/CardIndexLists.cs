// Stand-in for the host's card index list contracts (Sage.PL.App.Interfaces.Lists): the focused row
// of a grid and the criteria of a link to a card index row.
namespace Sage.PL.App.Interfaces.Lists
{
    public interface ICurrentRowProvider
    {
        object CurrentRow { get; }
    }

    public interface ICardIndexLinkInfo
    {
        /// <summary>
        /// The criteria a row must meet to be linked, e.g. "[PatternDeclarationName] = 'CIT-8'".
        /// </summary>
        string GetLinkFilterCriteria();
    }
}
