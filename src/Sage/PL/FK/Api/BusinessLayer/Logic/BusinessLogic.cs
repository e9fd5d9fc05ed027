// Logika biznesowa FK; kontrolka drzewa obrotów nie używa jej typów.
namespace Sage.PL.FK.Api.BusinessLayer.Logic
{
}
