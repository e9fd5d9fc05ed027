using System;
using System.Collections.Generic;
using System.Linq;
using MiniExcelLibs;
using Sage.PL.FK.Api.BusinessLayer.Models;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// Eksport wierszy do arkuszy jednego pliku Excel (.xlsx): w arkuszu opis, nagłówki kolumn i wiersze
    /// </summary>
    public class ExportToFileService
    {
        private readonly string fileName;
        private readonly Dictionary<string, object> sheets = new Dictionary<string, object>();

        /// <param name="fileName">Ścieżka pliku</param>
        public ExportToFileService(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Kolumny następnego arkusza
        /// </summary>
        public List<ExportGridColumnDefinition> ColumnsDescriptions { get; set; } = new List<ExportGridColumnDefinition>();

        /// <summary>
        /// Dodanie arkusza z wierszami wg <see cref="ColumnsDescriptions"/>
        /// </summary>
        /// <param name="saveFile">Zapisanie pliku ze wszystkimi dodanymi arkuszami</param>
        public void ExportToExcelSheet<T>(IEnumerable<T> data, string sheetName, string sheetDescription, bool saveFile)
        {
            var columns = this.ColumnsDescriptions.ToList();
            Dictionary<string, object> Row(Func<ExportGridColumnDefinition, object> value)
                => columns.Select((c, i) => new { Key = "C" + i, Value = value(c) }).ToDictionary(c => c.Key, c => c.Value);

            var rows = new List<Dictionary<string, object>> { Row(c => c == columns[0] ? sheetDescription : null), Row(c => c.HeaderCaption) };
            rows.AddRange(data.Select(item => Row(c =>
            {
                object value = typeof(T).GetProperty(c.FiledName)?.GetValue(item);
                return value == null || c.FieldType == null ? value : Convert.ChangeType(value, c.FieldType);
            })));
            this.sheets[sheetName] = rows;

            if (saveFile)
            {
                MiniExcel.SaveAs(this.fileName, this.sheets, printHeader: false, overwriteFile: true);
            }
        }
    }
}
