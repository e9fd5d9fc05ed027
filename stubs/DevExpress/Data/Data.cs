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
        Ascending,
        Descending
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

        private static string Group(CriteriaOperator criteria)
            => criteria.text.Contains(" Or ") ? $"({criteria.text})" : criteria.text;
    }
}

namespace DevExpress.Data.Filtering.Helpers
{
    public static class CriteriaOperatorExtensions
    {
        public static bool ReferenceEqualsNull(this CriteriaOperator criteria) => ReferenceEquals(criteria, null);
    }
}
