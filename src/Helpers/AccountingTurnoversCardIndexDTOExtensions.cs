using Sage.PL.FK.Api.ViewLayer.Interfaces.ViewModels;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    public static class AccountingTurnoversCardIndexDTOExtensions
    {
        /// <summary>
        /// Określa czy wskazane node (parameter) jest moim matką (czyli w hierarchi węzłów jest wyżej).
        /// Parametr jest moim ojcem jeżeli zgadzają się wszystkie jego Sort-y z moimi, odpowiednik wiodących zer.
        /// </summary>
        public static bool IsMyAncestor(this AccountingTurnoversTreeRow me, AccountingTurnoversTreeRow otherNode)
        {
            // A zero Sort on the other node acts as a wildcard for that level, so every level it
            // fills must match mine. For example, 5/1/0 is an ancestor of 5/1/3. Equal rows also
            // count as ancestors of each other.
            return otherNode.Sort0 == me.Sort0 &&
                   (otherNode.Sort1 == 0 || (otherNode.Sort1 == me.Sort1 && otherNode.Sort1 > 0)) &&
                   (otherNode.Sort2 == 0 || (otherNode.Sort2 == me.Sort2 && otherNode.Sort2 > 0)) &&
                   (otherNode.Sort3 == 0 || (otherNode.Sort3 == me.Sort3 && otherNode.Sort3 > 0)) &&
                   (otherNode.Sort4 == 0 || (otherNode.Sort4 == me.Sort4 && otherNode.Sort4 > 0)) &&
                   (otherNode.Sort5 == 0 || (otherNode.Sort5 == me.Sort5 && otherNode.Sort5 > 0));
        }
    }
}
