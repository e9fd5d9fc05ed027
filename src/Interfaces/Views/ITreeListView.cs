namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Views
{
    /// <summary>
    /// Rozwijanie i zwijanie węzłów drzewa przez polecenia kartoteki
    /// </summary>
    public interface ITreeListView
    {
        /// <summary>
        /// Rozwija zaznaczone węzły do poziomu (1 - 5)
        /// </summary>
        void ExpandVisibleNodesToLevel(int level);

        /// <summary>
        /// Rozwija zaznaczone węzły wg algorytmu o nazwie
        /// </summary>
        void ExpandVisibleNodes(string expandingAlgorithmName);

        void CancelAllNodeExpansions();

        void CollapseAllNodes();
    }
}
