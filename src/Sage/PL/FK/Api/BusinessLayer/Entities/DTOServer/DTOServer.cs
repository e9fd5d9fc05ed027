// Obiekty DTO serwera FK; przestrzeń nazw, z której korzysta menadżer filtra zapisów na kontach.
namespace Sage.PL.FK.Api.BusinessLayer.Entities.DTOServer
{
}
