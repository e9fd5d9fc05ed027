/*
 * Flat form of the period parameters with plain string and bool properties, whose names Props
 * exposes through LocalProps.
 */
using Sage.PL.Common.Metadata.API.Services;

namespace Sage.PL.FK.Api.ViewLayer.Metadata.DTO;
public class ExportFinancialPeriodParamsLight : LightDataRow
{
    public string PeriodFrom { get; set; }
    public string PeriodTo { get; set; }
    public bool IncludeBuffer { get; set; }
    /// <summary>
    /// Built with nameof, so renaming a property keeps this list in step.
    /// </summary>
    protected static readonly string[] LocalProps = { nameof(PeriodFrom), nameof(PeriodTo), nameof(IncludeBuffer) };
    public static string[] Props => LocalProps;
}
