// Infrastruktura pomocników; przestrzeń nazw, z której korzysta ekspander drzewa znaczników.
namespace Sage.PL.FK.Api.ViewLayer.Helpers.Infrastructure
{
}
