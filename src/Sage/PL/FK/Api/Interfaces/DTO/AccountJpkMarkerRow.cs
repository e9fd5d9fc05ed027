namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// Wiersz listy znaczników okna znaczników JPK
    /// </summary>
    public class AccountJpkMarkerRow
    {
        public AccountJpkMarkerRow(string shortcut, string description, bool isSelected)
        {
            this.Shortcut = shortcut;
            this.Description = description;
            this.IsSelected = isSelected;
        }

        public string Shortcut { get; }

        public string Description { get; }

        /// <summary>
        /// Wiersz bieżący siatki
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
