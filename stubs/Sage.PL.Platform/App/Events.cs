// Stand-in for the host platform's window events (Sage.PL.App.Interfaces.Events) and window enums.
namespace Sage.PL.App.Interfaces.Events
{
    /// <summary>
    /// A filter was applied to the window with the unique id.
    /// </summary>
    public class UniqueFilterAppliedEvent<T>
    {
        public UniqueFilterAppliedEvent(IUniqueElement uniqueElement, string filter)
        {
            this.UniqueId = uniqueElement?.UniqueId;
            this.Filter = filter;
        }

        public string UniqueId { get; }

        public string Filter { get; }
    }

    /// <summary>
    /// The window with the name was loaded for the unique id.
    /// </summary>
    public class UniqueWindowLoadedEvent
    {
        public UniqueWindowLoadedEvent(IUniqueElement uniqueElement, string name)
        {
            this.UniqueId = uniqueElement?.UniqueId;
            this.Name = name;
        }

        public string UniqueId { get; }

        public string Name { get; }
    }
}

namespace Sage.PL.App.Interfaces.Enums
{
    public enum WindowLayoutType
    {
        LocationByX,
        DockableWindow,
        MessageBoxWindow
    }

    public enum WindowType
    {
        Window,
        ValidationWindow
    }
}
