// Stand-in for the host platform's metadata forms API (Sage.PL.Common.Metadata.API): the
// arguments, results and operations that a form's data operations service works with.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.Common.Metadata.API.DTO
{
    public enum MessageSeverity
    {
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// One call of a form's operation: its name, the form's XML data and the path of the data it is for.
    /// </summary>
    public class ExecuteOperationArgs
    {
        public string OperationName { get; set; }

        public string DataXPath { get; set; }

        /// <summary>
        /// The form's XML data.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The operation's parameters, a Dictionary&lt;string, object&gt; when there are any.
        /// </summary>
        public object OperationParams { get; set; }

        public T GetParam<T>(string name, T defaultValue = default(T))
        {
            return this.TryGetParam(name, out T value) ? value : defaultValue;
        }

        public bool TryGetParam<T>(string name, out T value)
        {
            if (this.OperationParams is IDictionary<string, object> parameters && parameters.TryGetValue(name, out object found) && found is T typed)
            {
                value = typed;
                return true;
            }

            value = default(T);
            return false;
        }
    }

    /// <summary>
    /// What an operation gives back to the form.
    /// </summary>
    public class OperationResult
    {
        public OperationResult(ExecuteOperationArgs operationArgs)
        {
        }

        public OperationResult(ExecuteOperationArgs operationArgs, bool canExecute) : this(operationArgs)
        {
            this.CanExecute = canExecute;
        }

        public OperationResult(ExecuteOperationArgs operationArgs, string message, MessageSeverity messageSeverity) : this(operationArgs)
        {
            this.Message = message;
            this.MessageSeverity = messageSeverity;
        }

        /// <param name="changedData">New values of the form's data, keyed by their XPath</param>
        public OperationResult(ExecuteOperationArgs operationArgs, Dictionary<string, object> changedData) : this(operationArgs)
        {
            this.ChangedData = changedData;
        }

        /// <param name="changedData">New values of the form's data, keyed by their XPath</param>
        /// <param name="resultParams">Values handed back to the form</param>
        public OperationResult(ExecuteOperationArgs operationArgs, Dictionary<string, object> changedData, Dictionary<string, object> resultParams) : this(operationArgs, changedData)
        {
            foreach (var param in resultParams ?? new Dictionary<string, object>())
            {
                this.ResultParams[param.Key] = param.Value;
            }
        }

        public bool CanExecute { get; set; } = true;

        /// <summary>
        /// Stops the operations that would follow in the same sequence.
        /// </summary>
        public bool BreakOperationsSequence { get; set; }

        public string Message { get; }

        public MessageSeverity MessageSeverity { get; }

        public Dictionary<string, object> ChangedData { get; }

        public Dictionary<string, object> ResultParams { get; } = new Dictionary<string, object>();

        /// <summary>
        /// The errors of the data, keyed by the XPath of the field they are on.
        /// </summary>
        public Dictionary<string, IList<string>> Errors { get; } = new Dictionary<string, IList<string>>();

        /// <summary>
        /// The form's XML data as the operation left it.
        /// </summary>
        public string ResultData { get; set; }

        public object this[string name]
        {
            get => this.ResultParams.TryGetValue(name, out object value) ? value : null;
            set => this.ResultParams[name] = value;
        }
    }

    /// <summary>
    /// An operation that the form runs after the current one.
    /// </summary>
    public class Continuation
    {
        public Continuation(string operationName, string dataXPath)
        {
            this.OperationName = operationName;
            this.DataXPath = dataXPath;
        }

        public string OperationName { get; }

        public string DataXPath { get; }
    }

    /// <summary>
    /// An operation a service offers for a path of the form's data.
    /// </summary>
    public class DataOperation
    {
        public DataOperation(string dataXPath, string namedOperationDeclarationsParameters, params string[] tags)
        {
            this.DataXPath = dataXPath;
            this.Name = namedOperationDeclarationsParameters;
            this.Tags = tags;
        }

        public string DataXPath { get; }

        public string Name { get; }

        public IList<string> Tags { get; }
    }

    public class ExecuteUIOperationArgs
    {
        public string UIMetadata { get; set; }
    }

    public class UIOperationResult
    {
        public UIOperationResult(ExecuteUIOperationArgs args, string uiMetadata, string message)
        {
            this.Args = args;
            this.UIMetadata = uiMetadata;
            this.Message = message;
        }

        public ExecuteUIOperationArgs Args { get; }

        public string UIMetadata { get; }

        public string Message { get; }
    }
}

namespace Sage.PL.Common.Metadata.API
{
    /// <summary>
    /// Names of the operations the forms know.
    /// </summary>
    public static class OperationNames
    {
        public const string ChooseAccountsFromPlan = "ChooseAccountsFromPlan";
        public const string Update = "Update";
        public const string Validation = "Validation";
        public const string Close = "Close";
        public const string AfterLoad = "AfterLoad";
        public const string CustomClose = "CustomClose";
    }

    /// <summary>
    /// Tags of an operation: run on the application side, with a user interface.
    /// </summary>
    public static class Tags
    {
        public const string AppSide = "AppSide";
        public const string WithUI = "WithUI";
    }
}

namespace Sage.PL.Common.Metadata.API.Enums
{
    public static class CRUDOperations
    {
        private static readonly string[] Names = { "Create", "Read", "Update", "Delete" };

        public static bool IsCRUD(string operationName) => Names.Contains(operationName);
    }
}

namespace Sage.PL.Common.Metadata.API.Services
{
    using Sage.PL.Common.Metadata.API.DTO;

    /// <summary>
    /// The operations a form runs on its data.
    /// </summary>
    public interface IDataOperationsService
    {
        OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs);

        OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs);

        DataOperation GetOperation(string dataXPath, string operationName);

        IList<DataOperation> GetOperations(string dataXPath);
    }

    /// <summary>
    /// Changes a form's UI metadata before it is shown.
    /// </summary>
    public interface IUIMetadataService
    {
        UIOperationResult GetUIMetadata(ExecuteUIOperationArgs args);
    }
}

namespace Sage.PL.Common.Metadata.API.Settings
{
    // The host's metadata settings; the view layer reads none of them.
    internal static class MetadataSettings
    {
    }
}
