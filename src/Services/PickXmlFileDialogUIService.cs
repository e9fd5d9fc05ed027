/*
 * Lets the user pick an XML file with a Windows Forms open-file dialog and reports whether
 * importing documents from XML is switched on in the application settings.
 */
using Sage.PL.FK.Api.ViewLayer.Interfaces.Services;
using System;
using System.Configuration;
using System.Windows.Forms;

namespace Sage.PL.FK.Api.ViewLayer.Services
{
    public class PickXmlFileDialogUIService : IPickXmlFileDialogUIService
    {
        /// <summary>
        /// The setting is read once, on first access. A missing or non-boolean value makes TryParse
        /// leave the flag false, so import stays disabled unless the setting parses as true.
        /// </summary>
        private readonly Lazy<bool> isImportDocumentsFromXmlEnabled = new Lazy<bool>(() =>
        {
            bool.TryParse(ConfigurationManager.AppSettings["EnableImportDocumentsFromXml"], out var isEnabled);
            return isEnabled;
        });

        public string PickXmlFileDialog()
        {
            var dialog = new OpenFileDialog
            {
                Filter = "Pliki XML|*.xml",
                Title = "Wybierz plik zawierający dane dokumentów w postaci xml"
            };
            // Starts browsing in a "Lorvomex" subfolder of the user's Documents folder.
            var defaultDirectory = $@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\Symfonia";
            dialog.InitialDirectory = defaultDirectory;

            // Returns the full chosen path on OK; cancelling or closing the dialog returns null,
            // so callers must check for null.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                return dialog.FileName;
            }

            return null;
        }

        public bool IsImportDocumentsFromXmlEnabled => isImportDocumentsFromXmlEnabled.Value;
    }
}
