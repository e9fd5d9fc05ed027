// Stand-in for the host's metadata forms API (Sage.PL.Common.Metadata.API.Services): a form's data
// operations service that runs the delegates it is given, one an operation.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Services
{
    public class DelegatesToDataOperationsService : IDataOperationsService
    {
        private readonly Dictionary<DataOperation, Func<ExecuteOperationArgs, OperationResult>> operations;

        public DelegatesToDataOperationsService(Dictionary<DataOperation, Func<ExecuteOperationArgs, OperationResult>> operations)
        {
            this.operations = operations;
        }

        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
            => new OperationResult(operationArgs, this.GetOperation(operationArgs.DataXPath, operationArgs.OperationName) != null);

        /// <summary>
        /// Runs the operation's delegate; an operation it has none for does nothing.
        /// </summary>
        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            DataOperation operation = this.GetOperation(operationArgs.DataXPath, operationArgs.OperationName);
            return operation != null ? this.operations[operation](operationArgs) : new OperationResult(operationArgs);
        }

        public DataOperation GetOperation(string dataXPath, string operationName)
            => this.operations.Keys.FirstOrDefault(o => o.DataXPath == dataXPath && o.Name == operationName);

        public IList<DataOperation> GetOperations(string dataXPath)
            => this.operations.Keys.Where(o => o.DataXPath == dataXPath).ToList();
    }
}
