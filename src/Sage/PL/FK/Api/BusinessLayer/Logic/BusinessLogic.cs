namespace Sage.PL.FK.Api.BusinessLayer.Logic
{
    // Logika biznesowa FK; kontrolka drzewa obrotów nie używa jej typów.
    internal static class BusinessLogic
    {
    }
}
