/*
 * Defines the routed commands of the EDP entries card index as static WPF RoutedUICommand
 * instances. Each has Polish display text, its own field name as command name and this class as
 * owner type. Bindings and handlers match a command by these instances.
 */
using System.Windows.Input;

namespace Sage.PL.FK.Api.ViewLayer.Interfaces.Commands
{
    /// <summary>
    /// Polecenia kartoteki wpisów EDP; parametrem jest <see cref="App.Interfaces.DTO.CardIndexCommandParam"/> kartoteki
    /// </summary>
    public static class EDPEntriesUICommands
    {
        /// <summary>
        /// nameof keeps each command's Name equal to its field name, even after a rename.
        /// </summary>
        public static readonly RoutedUICommand AddNewRecord = new RoutedUICommand("Dodaj wpis EDP", nameof(AddNewRecord), typeof(EDPEntriesUICommands));

        public static readonly RoutedUICommand EditDetails = new RoutedUICommand("Edytuj wpis EDP", nameof(EditDetails), typeof(EDPEntriesUICommands));

        public static readonly RoutedUICommand CopyRecord = new RoutedUICommand("Kopiuj wpis EDP", nameof(CopyRecord), typeof(EDPEntriesUICommands));

        public static readonly RoutedUICommand DeleteRecord = new RoutedUICommand("Usuń wpis EDP", nameof(DeleteRecord), typeof(EDPEntriesUICommands));

        public static readonly RoutedUICommand PrintRecords = new RoutedUICommand("Drukuj wpisy EDP", nameof(PrintRecords), typeof(EDPEntriesUICommands));

        /// <summary>
        /// Unlike the record commands, this one exports exchange-rate differences to JPK_KR_PD.
        /// </summary>
        public static readonly RoutedUICommand Export = new RoutedUICommand("Eksportuj różnice kursowe do JPK_KR_PD", nameof(Export), typeof(EDPEntriesUICommands));
    }
}
