using System;

namespace Sage.PL.FK.Api.BusinessLayer.Models
{
    /// <summary>
    /// Kolumna arkusza eksportu: nagłówek, właściwość wiersza, typ i szerokość
    /// </summary>
    public class ExportGridColumnDefinition
    {
        public string HeaderCaption { get; set; }

        public string FiledName { get; set; }

        public Type FieldType { get; set; }

        public int Width { get; set; }
    }
}
