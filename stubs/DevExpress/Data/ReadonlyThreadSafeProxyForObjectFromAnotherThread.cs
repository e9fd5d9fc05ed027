// Stand-in for the DevExpress asynchronous source's row proxy (DevExpress.Data.Async.Helpers).
namespace DevExpress.Data.Async.Helpers
{
    public class ReadonlyThreadSafeProxyForObjectFromAnotherThread
    {
        public ReadonlyThreadSafeProxyForObjectFromAnotherThread(object originalRow)
        {
            this.OriginalRow = originalRow;
        }

        public object OriginalRow { get; }
    }
}
