namespace Sage.PL.FK.Api.ViewLayer.Helpers.Infrastructure
{
    // Infrastruktura pomocników; ekspander drzewa znaczników nie używa żadnego jej typu
    internal static class HelpersInfrastructure
    {
    }
}
