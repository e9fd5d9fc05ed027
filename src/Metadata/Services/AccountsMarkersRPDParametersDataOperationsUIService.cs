/*
 * Serves metadata operations for the AccountsMarkersRPDParameters form, which supports only
 * Update. CanExecuteOperation and GetOperations both admit that single name. ExecuteOperation
 * builds the DTO from the operation data and returns the factory's result, with no validation and
 * no published event; other names get an error result.
 */
using System.Collections.Generic;
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.ViewLayer.Metadata.Services
{
    public class AccountsMarkersRPDParametersDataOperationsUIService : IDataOperationsService
    {
        private readonly IMetadataDTOFactory _metadataDTOFactory;

        /// <summary>
        /// Root element name of the form data, exposed through DataXPaths.
        /// </summary>
        private const string accountsMarkersRPDParameters = "AccountsMarkersRPDParameters";

        public AccountsMarkersRPDParametersDataOperationsUIService(IMetadataDTOFactory metadataDTOFactory)
        {
            _metadataDTOFactory = metadataDTOFactory;
        }


        /// <summary>
        /// Only Update is allowed; every other name, such as Validation or Close, yields false.
        /// </summary>
        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            switch (operationArgs.OperationName)
            {
                case OperationNames.Update:
                    return new OperationResult(operationArgs, true);
                default:
                    return new OperationResult(operationArgs, false);
            }
        }

        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            switch (operationArgs.OperationName)
            {
                case OperationNames.Update:
                    return ExecuteUpdate(operationArgs);
                default:
                    return ExecuteOperationNotImplemented(operationArgs);
            }
        }

        /// <summary>
        /// Round-trips the data through the DTO factory: Create builds the typed parameters from
        /// operationArgs, and GetResult turns them back into the operation result.
        /// </summary>
        private OperationResult ExecuteUpdate(ExecuteOperationArgs operationArgs)
        {
            var accountsMarkersParameters = _metadataDTOFactory.Create<AccountsMarkersRPDParameters>(operationArgs);

            return _metadataDTOFactory.GetResult(accountsMarkersParameters, operationArgs);
        }

        /// <summary>
        /// Error result that names the operation; reached for any name other than Update.
        /// </summary>
        public OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
        {
            return new OperationResult(operationArgs, string.Format(@"Operacja '{0}' nie jest zaimplementowana", operationArgs.OperationName), MessageSeverity.Error);
        }

        /// <summary>
        /// Looks the name up in the one-element list from GetOperations, so only Update can be
        /// found.
        /// </summary>
        public DataOperation GetOperation(string dataXPath, string operationName)
        {
            return GetOperations(dataXPath).GetOperationByName(operationName);
        }

        public IList<DataOperation> GetOperations(string dataXPath)
        {
            var result = new List<DataOperation>();
            result.Add(new DataOperation(dataXPath, namedOperationDeclarationsParameters: OperationNames.Update));
            return result;
        }

        /// <summary>
        /// Returns a new one-element array on each get, holding the form's root path.
        /// </summary>
        public static IList<string> DataXPaths
        {
            get { return new[] { accountsMarkersRPDParameters.JoinWithRoot() }; }
        }
    }
}
