namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    /// <summary>
    /// Model kolumny w macierzy bilansowej
    /// </summary>
    public class FinancialStatementColumn
    {
        /// <summary>
        /// Pobiera lub ustawia nazwę pola.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Pobiera lub ustawia nagłówek kolumny.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// Pobiera lub ustawia wartość wskazującą czy kolumna jest wyświetlana.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Pobiera lub ustawia szerokość kolumny.
        /// </summary>
        public double? Width { get; set; }

        /// <summary>
        /// Pobiera lub ustawia typ kolumny.
        /// </summary>
        public FinancialStatementColumnType ColumnType { get; set; }

        /// <summary>
        /// Pobiera lub ustawia ciąg znaków definiujący format wyświetlanie danych w kolumnie.
        /// </summary>
        public string DisplayFormat { get; set; }

        /// <summary>
        /// Zwraca ciąg znaków reprezentujący informacje o kolumnie.
        /// </summary>
        /// <returns>Ciąg znaków reprezentujący informacje o kolumnie.</returns>
        public override string ToString() => Header + " (" + FieldName + ")";
    }
}
