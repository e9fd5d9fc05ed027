// Stand-in for the host's UI synchronization context helper (Sage.PL.Common.Interfaces): a thread
// without a synchronization context gets one.
using System.Threading;

namespace Sage.PL.Common.Interfaces
{
    public interface ISynchronizationContextHelper
    {
        void EnsureUISynchronizationContext();
    }

    public class SynchronizationContextHelper : ISynchronizationContextHelper
    {
        public void EnsureUISynchronizationContext()
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            }
        }
    }
}
