namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Services
{
    /// <summary>
    /// Wybór pliku XML z danymi dokumentów
    /// </summary>
    public interface IPickXmlFileDialogUIService
    {
        /// <summary>
        /// Ścieżka wybranego pliku; null, gdy użytkownik zrezygnował
        /// </summary>
        string PickXmlFileDialog();

        /// <summary>
        /// Czy import dokumentów z XML jest włączony (ustawienie EnableImportDocumentsFromXml)
        /// </summary>
        bool IsImportDocumentsFromXmlEnabled { get; }
    }
}
