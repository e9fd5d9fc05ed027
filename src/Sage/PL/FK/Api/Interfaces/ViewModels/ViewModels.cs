namespace Sage.PL.FK.Api.Interfaces.ViewModels
{
    // Interfejsy modeli widoków FK; ekspander drzewa znaczników nie używa żadnego
    internal static class ViewModels
    {
    }
}
