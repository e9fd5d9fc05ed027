namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Reports
{
    /// <summary>
    /// Wydruk zaliczki CIT z pól deklaracji
    /// </summary>
    public interface IAdvancePaymentReport
    {
        void PrintAdvancePayment(long declarationType, long declarationId);
    }
}
