// Plain stand-in for the host's shared styles (Sage.PL.Common.Styles.Generic): the dictionary a
// view merges; it holds no styles.
using System.Windows;

namespace Sage.PL.Common.Styles.Generic
{
    public class GenericDictionary : ResourceDictionary
    {
    }
}
