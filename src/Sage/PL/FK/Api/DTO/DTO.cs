// Obiekty przesyłania danych obrotów miesięcznych i okresów; przestrzenie nazw, z których korzysta okno obrotów miesięcznych.
namespace Sage.PL.FK.Api.DTO.AccountingTurnoverPerMonth
{
}

namespace Sage.PL.FK.Api.DTO.Period
{
}
