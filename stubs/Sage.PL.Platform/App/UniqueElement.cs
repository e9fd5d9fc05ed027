// Stand-in for the host platform's Sage.PL.App.Interfaces: the identifier of a window instance.
namespace Sage.PL.App.Interfaces
{
    /// <summary>
    /// Element that carries the unique id of a window instance.
    /// </summary>
    public interface IUniqueElement
    {
        string UniqueId { get; set; }
    }

    /// <summary>
    /// Plain holder of a unique id.
    /// </summary>
    public class UniqueElement : IUniqueElement
    {
        public UniqueElement(string uniqueId)
        {
            this.UniqueId = uniqueId;
        }

        public string UniqueId { get; set; }
    }
}
