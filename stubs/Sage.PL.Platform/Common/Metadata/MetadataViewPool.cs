// Stand-in for the host's pool of metadata form views (Sage.PL.Common.Metadata.API): it keeps the
// forms it was asked to prepare.
using System.Collections.Generic;

namespace Sage.PL.Common.Metadata.API
{
    public enum PreallocateKind
    {
        PreallocationForEdit,
        PreallocationForPreview
    }

    /// <summary>
    /// Prepares a form's view before it is first opened.
    /// </summary>
    public interface IMetadataViewPool
    {
        void Preallocate(string dataName, PreallocateKind kind);
    }

    public class MetadataViewPool : IMetadataViewPool
    {
        public List<(string DataName, PreallocateKind Kind)> Preallocated { get; } = new List<(string, PreallocateKind)>();

        public void Preallocate(string dataName, PreallocateKind kind) => this.Preallocated.Add((dataName, kind));
    }
}
