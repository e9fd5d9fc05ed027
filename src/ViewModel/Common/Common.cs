// Wspólne elementy modeli widoków; przestrzeń nazw, z której korzysta dolny panel obrotów na ostatnim poziomie analityki.
namespace Sage.PL.FK.Api.ViewLayer.ViewModel.Common
{
}
