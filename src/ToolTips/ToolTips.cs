// Podpowiedzi okien; przestrzenie nazw, z których korzysta okno obrotów miesięcznych.
namespace Sage.PL.FK.Api.ViewLayer.ToolTips
{
}

namespace Sage.PL.FK.ViewLayer.ToolTips
{
}
