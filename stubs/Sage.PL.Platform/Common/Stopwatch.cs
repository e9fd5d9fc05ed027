// Stand-in for the host platform's debug stopwatch (Sage.PL.Common.Tools); the markers tree names
// it in its debug build and calls none of its members.
namespace Sage.PL.Common.Tools
{
    public class Stopwatch
    {
    }
}
