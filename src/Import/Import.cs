// Import danych do okien; przestrzeń nazw, z której korzysta okno obrotów miesięcznych.
namespace Sage.PL.FK.Api.ViewLayer.Import
{
}
