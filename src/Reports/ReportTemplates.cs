/*
 * Supplies three XAML DataTemplate definitions, as strings, for the page header, report header and
 * page footer of a printed DevExpress report. Each template sets its width from UsablePageWidth
 * and takes its text from a Content property of the object it is applied to. The two headers index
 * into Content by position, while the footer binds Content as a whole. The strings declare no
 * xmlns, so whatever parses them must map the x, dxe and dxp prefixes. The $@ strings have no
 * interpolation holes: each doubled brace becomes one literal brace and each doubled quote one
 * quote, so the output is plain markup with ordinary {Binding ...} expressions.
 */
namespace Sage.PL.FK.Api.ViewLayer.Reports
{
    /// <summary>
    /// Holds only expression-bodied properties, so each read concatenates and returns a new string
    /// and nothing is cached or shared.
    /// </summary>
    public static class ReportTemplates
    {
        /// <summary>
        /// Page header keyed PageHeader, in three rows that read Content[0] through Content[3]. Row
        /// 0 holds two full-width text boxes placed on top of each other, with Content[0] aligned
        /// left and Content[3] aligned right, so both sit on one line without needing columns. Rows
        /// 1 and 2 show Content[1] and Content[2] on the left.
        /// </summary>
        public static string PageHeaderXaml => $@"<DataTemplate x:Key=""PageHeader"">" +
                                              $@"<Grid Width=""{{Binding UsablePageWidth}}"">" +
                                              $@"<Grid.RowDefinitions>" +
                                              $@"<RowDefinition/>" +
                                              $@"<RowDefinition/>" +
                                              $@"<RowDefinition/>" +
                                              $@"</Grid.RowDefinitions>" +
                                              $@"<dxe:TextEdit IsPrintingMode=""True"" Grid.Row=""0"" FontSize=""10"" Name=""textEdit"" " +
                                              $@" Text=""{{Binding Content[0]}}"" HorizontalAlignment=""Left"" " +
                                              $@" HorizontalContentAlignment=""Left"" " +
                                              $@" Width=""{{Binding UsablePageWidth}}""/>" +
                                              $@"<dxe:TextEdit IsPrintingMode=""True"" Grid.Row=""0"" FontSize=""10"" Name=""textEdit4"" " +
                                              $@"Text=""{{Binding Content[3]}}"" HorizontalAlignment=""Right"" " +
                                              $@"HorizontalContentAlignment=""Right"" " +
                                              $@"Width=""{{Binding UsablePageWidth}}""/>" +
                                              $@"<dxe:TextEdit IsPrintingMode=""True"" Grid.Row=""1"" FontSize=""10"" Name=""textEdit1"" " +
                                              $@"Text=""{{Binding Content[1]}}"" HorizontalAlignment=""Left"" " +
                                              $@" HorizontalContentAlignment=""Left"" " +
                                              $@" Width=""{{Binding UsablePageWidth}}""/>" +
                                              $@"<dxe:TextEdit Grid.Row=""2"" FontSize=""10"" Name=""textEdit2"" " +
                                              $@"Text=""{{Binding Content[2]}}"" HorizontalAlignment=""Left"" " +
                                              $@" HorizontalContentAlignment=""Left"" " +
                                              $@" Width=""{{Binding UsablePageWidth}}""/>" +
                                              $@"</Grid>" +
                                              $@"</DataTemplate>";

        /// <summary>
        /// Report header keyed ReportHeader, in five rows that read Content[0] through Content[5].
        /// Row 0 uses the same left/right overlay as the page header, with Content[0] on the left
        /// and Content[4] on the right, and rows 1 and 2 show Content[1] and Content[2]. Row 3 is
        /// the title: Content[3] centred in 14-point bold above a 0.5-thick bottom rule. Row 4
        /// shows Content[5] at 12 points with wrapping on and no fixed Width, so long text wraps
        /// within the grid instead of running past the page edge.
        /// </summary>
        public static string ReportHeaderXaml => $@"<DataTemplate x:Key=""ReportHeader"">" +
                                                 $@"<Grid Width=""{{Binding UsablePageWidth}}"">" +
                                                 $@"<Grid.RowDefinitions>" +
                                                 $@"<RowDefinition/>" +
                                                 $@"<RowDefinition/>" +
                                                 $@"<RowDefinition/>" +
                                                 $@"<RowDefinition/>" +
                                                 $@"<RowDefinition />" +
                                                 $@"</Grid.RowDefinitions>" +
                                                 $@"<dxe:TextEdit IsPrintingMode=""True"" Grid.Row=""0"" FontSize=""10"" Name=""textEdit6"" " +
                                                 $@"Text=""{{Binding Content[0]}}"" HorizontalAlignment=""Left"" " +
                                                 $@"HorizontalContentAlignment=""Left"" " +
                                                 $@"Width=""{{Binding UsablePageWidth}}""/>" +
                                                 $@"<dxe:TextEdit IsPrintingMode=""True"" Grid.Row=""0"" FontSize=""10"" Name=""textEdit7"" " +
                                                 $@"Text=""{{Binding Content[4]}}"" HorizontalAlignment=""Right"" " +
                                                 $@"HorizontalContentAlignment=""Right"" " +
                                                 $@"Width=""{{Binding UsablePageWidth}}""/>" +
                                                 $@"<dxe:TextEdit IsPrintingMode=""True"" Grid.Row=""1"" FontSize=""10"" Name=""textEdit8"" " +
                                                 $@"Text=""{{Binding Content[1]}}"" HorizontalAlignment=""Left"" " +
                                                 $@"HorizontalContentAlignment=""Left"" " +
                                                 $@"Width=""{{Binding UsablePageWidth}}""/>" +
                                                 $@"<dxe:TextEdit Grid.Row=""2"" FontSize=""10"" Name=""textEdit9"" " +
                                                 $@"Text=""{{Binding Content[2]}}"" HorizontalAlignment=""Left"" " +
                                                 $@"HorizontalContentAlignment=""Left"" " +
                                                 $@"Width=""{{Binding UsablePageWidth}}""/>" +
                                                 $@"<dxe:TextEdit IsPrintingMode=""True"" Grid.Row=""3"" FontSize=""14"" Name=""ReportHeader_Title"" " +
                                                 $@"Text=""{{Binding Content[3]}}"" HorizontalAlignment=""Center"" " +
                                                 $@"HorizontalContentAlignment=""Center"" " +
                                                 $@"Width=""{{Binding UsablePageWidth}}"" FontWeight=""Bold"" BorderBrush=""Black"" BorderThickness=""0,0,0,0.5""/>" +
                                                 $@"<dxe:TextEdit IsPrintingMode=""True"" Grid.Row=""4"" FontSize=""12"" Name=""textEdit10"" " +
                                                 $@"Text=""{{Binding Content[5]}}"" HorizontalAlignment=""Left"" " +
                                                 $@"HorizontalContentAlignment=""Left"" " +
                                                 $@"TextWrapping=""Wrap""/>" +
                                                 $@"</Grid>" +
                                                 $@"</DataTemplate>";

        /// <summary>
        /// Page footer keyed PageFooter, in columns of 150, 690 and the remaining width. These hold
        /// a 150-wide logo image loaded from an assembly resource, then Content as one left-aligned
        /// line, then a page counter. All three cells have a 0.5-thick top border, which together
        /// form a rule across the footer. The counter is exported as a page number of kind
        /// NumberOfTotal, so its format string gets the current page in {0} and the page total in
        /// {1}; the doubled braces are what keep those placeholders literal.
        /// </summary>
        public static string PageFooterXaml => $@"<DataTemplate x:Key=""PageFooter"">" +
                                               $@"<Grid Width=""{{Binding UsablePageWidth}}"">" +
                                               $@"<Grid.ColumnDefinitions>" +
                                               $@"<ColumnDefinition Width=""150""/>" +
                                               $@"<ColumnDefinition Width=""690""/>" +
                                               $@"<ColumnDefinition Width=""*""/>" +
                                               $@"</Grid.ColumnDefinitions>" +
                                               $@"<dxe:ImageEdit Grid.Column=""0"" BorderThickness=""0,0.5,0,0"" BorderBrush=""Black"" " +
                                               $@"VerticalAlignment=""Top"" HorizontalAlignment=""Left"" " +
                                               $@"SnapsToDevicePixels=""True"" IsPrintingMode=""True"" Height=""14"" Width=""150"" " +
                                               $@"Source=""/Sage.PL.Common.Controls;component/Resources/Logo_full_kolor_RGB.png""/>" +
                                               $@"<dxe:TextEdit Grid.Column=""1"" BorderThickness=""0,0.5,0,0"" BorderBrush=""Black"" " +
                                               $@"VerticalAlignment=""Top"" HorizontalAlignment=""Center"" " +
                                               $@"SnapsToDevicePixels=""True"" IsPrintingMode=""True"" Height=""14"" Width=""690"" " +
                                               $@"HorizontalContentAlignment=""Left"" Name=""PageFooter_Text"" Text=""{{Binding Content}}"" FontSize=""10""/>" +
                                               $@"<dxe:TextEdit Grid.Column=""2"" BorderThickness=""0,0.5,0,0"" BorderBrush=""Black"" " +
                                               $@"VerticalAlignment=""Top"" HorizontalAlignment=""Right"" " +
                                               $@"SnapsToDevicePixels=""True"" IsPrintingMode=""True"" Height=""14"" " +
                                               $@"Width=""{{Binding UsablePageWidth}}"" " +
                                               $@"HorizontalContentAlignment=""Right"" FontSize=""10"" dxp:ExportSettings.TargetType=""PageNumber"" " +
                                               $@"dxp:PageNumberExportSettings.Format=""Strona {{0}} z {{1}}"" " +
                                               $@"dxp:PageNumberExportSettings.Kind=""NumberOfTotal"" />" +
                                               $@"</Grid>" +
                                               $@"</DataTemplate>";
    }
}
