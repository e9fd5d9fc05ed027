// Komunikaty warstwy prezentacji; przestrzeń nazw, z której korzysta usługa parametrów zapisów na kontach.
namespace Sage.PL.FK.Api.ViewLayer.Messages.Presentation
{
}
