// Stand-in for DevExpress.Data, DevExpress.Data.Filtering and DevExpress.Utils: summary and sort
// kinds, and filter criteria kept as their text.
namespace DevExpress.Data
{
    public enum SummaryItemType
    {
        None,
        Sum,
        Count,
        Custom
    }

    public enum ColumnSortOrder
    {
        None,
        Ascending
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// A filter criterion in the criteria language, e.g. "[Currency] = 'EUR'".
    /// </summary>
    public class CriteriaOperator
    {
        private readonly string text;

        protected CriteriaOperator(string text)
        {
            this.text = text;
        }

        protected CriteriaOperator()
        {
        }

        /// <summary>
        /// A copy of the criterion and of all its operands; <c>null</c> for <c>null</c>.
        /// </summary>
        public static CriteriaOperator Clone(CriteriaOperator criteria) => criteria == null ? null : new CriteriaOperator(criteria.text);

        /// <summary>
        /// The criterion of the text; <c>null</c> for an empty text.
        /// </summary>
        public static CriteriaOperator Parse(string criteria)
            => string.IsNullOrWhiteSpace(criteria) ? null : new CriteriaOperator(criteria.Trim());

        /// <summary>
        /// Both criteria; a <c>null</c> side gives the other one.
        /// </summary>
        public static CriteriaOperator operator &(CriteriaOperator left, CriteriaOperator right)
        {
            if (ReferenceEquals(left, null))
            {
                return right;
            }

            return ReferenceEquals(right, null) ? left : new CriteriaOperator($"{Group(left)} And {Group(right)}");
        }

        public override string ToString() => this.text;

        private static readonly System.Collections.Generic.Dictionary<string, ICustomFunctionOperator> customFunctions = new System.Collections.Generic.Dictionary<string, ICustomFunctionOperator>();

        /// <summary>
        /// Makes the function known to the criteria by its name.
        /// </summary>
        public static void RegisterCustomFunction(ICustomFunctionOperator customFunction)
        {
            lock (customFunctions)
                customFunctions[customFunction.Name] = customFunction;
        }

        /// <summary>
        /// The function of that name; <c>null</c> when none is registered.
        /// </summary>
        public static ICustomFunctionOperator GetCustomFunction(string functionName)
        {
            lock (customFunctions)
                return customFunctions.TryGetValue(functionName, out ICustomFunctionOperator customFunction) ? customFunction : null;
        }

        private static string Group(CriteriaOperator criteria)
            => criteria.ToString().Contains(" Or ") ? $"({criteria})" : criteria.ToString();
    }
}

namespace DevExpress.Data.Filtering.Helpers
{
    public static class CriteriaOperatorExtensions
    {
        public static bool ReferenceEqualsNull(this CriteriaOperator criteria) => ReferenceEquals(criteria, null);
    }
}
