// Stand-in for the shared styles' behaviours (Sage.PL.Common.Styles.Generic.Behaviors); the view
// layer names the namespace without using its types.
namespace Sage.PL.Common.Styles.Generic.Behaviors
{
    internal static class BehaviorsNamespace
    {
    }
}
