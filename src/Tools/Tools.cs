// Narzędzia warstwy widoku; przestrzeń nazw, z której korzysta okno kont niepodatkowych.
namespace Sage.PL.FK.Api.ViewLayer.Tools
{
}
