// Interfejsy modeli widoków FK; ekspander drzewa znaczników nie używa żadnego
namespace Sage.PL.FK.Api.Interfaces.ViewModels
{
}
