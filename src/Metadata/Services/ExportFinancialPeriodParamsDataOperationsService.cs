/*
 * Handles data operations for the export-period dialog, and "Validation" is the only operation it
 * supports: CanExecuteOperation and GetOperations offer only that name, and ExecuteOperation sends
 * it to Validation inside an OperationContext. Any other name gets an error result. Validation
 * rebuilds the DTO from the operation args, parses both period values as dates, attaches any
 * problem as an error on the matching field, and hands the DTO back to the factory to build the
 * result.
 */
using System.Globalization;
using Sage.PL.Common.Application;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using System;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.ViewLayer.Metadata.Services;
internal class ExportFinancialPeriodParamsDataOperationsService : IDataOperationsService
{
    private readonly IMetadataDTOFactory _metadataDTOFactory;

    public ExportFinancialPeriodParamsDataOperationsService(IMetadataDTOFactory metadataDTOFactory)
    {
        _metadataDTOFactory = metadataDTOFactory;
    }

    /// <summary>
    /// Returns true only for "Validation", and the match is exact; every other name is reported as
    /// not executable.
    /// </summary>
    public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
    {
        switch (operationArgs.OperationName)
        {
            case "Validation":
                return new OperationResult(operationArgs, true);
            default:
                return new OperationResult(operationArgs, false);
        }
    }

    public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
    {
        // The context is disposed when either branch returns, so both run inside it.
        using (new OperationContext())
        {
            switch (operationArgs.OperationName)
            {
                case "Validation":
                    return Validation(operationArgs);
                default:
                    return ExecuteOperationNotImplemented(operationArgs);
            }
        }
    }

    private OperationResult Validation(ExecuteOperationArgs operationArgs)
    {
        var dataDto = _metadataDTOFactory.Create<DTO.ExportFinancialPeriodParams>(operationArgs, true);

        // Parsing uses the invariant culture and treats values without an offset as local time. If
        // it fails, the error goes on PeriodFrom and the method returns at once, so PeriodTo is
        // not checked and the order check is skipped.
        if (!DateTime.TryParse(dataDto.PeriodFrom.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var dataFrom))
        {
            dataDto.PeriodFrom.AddError("Nie można przekonwertować wartości z pola 'Okres od' na datę");
            return _metadataDTOFactory.GetResult(dataDto, operationArgs);
        }

        // Reached only when PeriodFrom parsed; a bad PeriodTo likewise returns early without
        // comparing the two dates.
        if (!DateTime.TryParse(dataDto.PeriodTo.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var dataTo))
        {
            dataDto.PeriodTo.AddError("Nie można przekonwertować wartości z pola 'Okres do' na datę");
            return _metadataDTOFactory.GetResult(dataDto, operationArgs);
        }

        // Equal dates pass, so only a start strictly after the end is flagged. The error is
        // attached to PeriodFrom alone, and the result is still built through GetResult below.
        if (dataFrom > dataTo)
        {
            dataDto.PeriodFrom.AddError("Okres w polu 'Okres od' nie może być późniejszy niż 'Okres do'");
        }

        return _metadataDTOFactory.GetResult(dataDto, operationArgs);
    }

    /// <summary>
    /// Builds an error-severity result whose message contains the requested operation name.
    /// </summary>
    private static OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
    {
        return new OperationResult(
            operationArgs,
            $"Operacja '{operationArgs.OperationName}' nie jest zaimplementowana",
            MessageSeverity.Error
            );
    }

    public DataOperation GetOperation(string dataXPath, string operationName)
    {
        return GetOperations(dataXPath).GetOperationByName(operationName);
    }

    /// <summary>
    /// Builds a new list on each call with a single Validation entry bound to the given XPath;
    /// GetOperation searches this list, so only "Validation" can be found.
    /// </summary>
    public IList<DataOperation> GetOperations(string dataXPath)
    {
        var result = new List<DataOperation>
        {
            new DataOperation(dataXPath, "Validation")
        };
        return result;
    }
}
