/*
 * Provides a DevExpress criteria function, CurrentProgramDate, that yields the posting date from
 * an injected IDateProvider. It can return the date as a value, as a quoted text literal or as a
 * LINQ constant. The static constructor registers the function by name. Register must supply the
 * provider before any evaluation.
 */
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using Sage.PL.FK.Api.Interfaces;
using System;
using System.Linq.Expressions;

namespace Sage.PL.FK.Api.ViewLayer.Helpers
{
    public class CurrentProgramDateOperator : ICustomFunctionOperatorFormattable, ICustomFunctionOperator, ICustomFunctionOperatorConvertibleToExpression
    {
        private static IDateProvider dateProvider;

        public string Name
        {
            get { return "CurrentProgramDate"; }
        }

        public object Evaluate(params object[] operands)
        {
            return dateProvider.GetCurrentPostingDate();
        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(DateTime);
        }
		/// <summary>
		/// Runs on first use of the type, such as the first Register call. Registration is skipped
		/// if a function with this name already exists.
		/// </summary>
		static CurrentProgramDateOperator()
		{
			CurrentProgramDateOperator op = new CurrentProgramDateOperator();
			if (CriteriaOperator.GetCustomFunction(op.Name) == null)
				CriteriaOperator.RegisterCustomFunction(op);
		}

        public static void Register(IDateProvider dateProvider)
        {
            CurrentProgramDateOperator.dateProvider = dateProvider;
        }

		#region ICustomFunctionOperatorFormattable Members

		/// <summary>
		/// Operands are ignored. The date is written as yyyy-MM-dd and wrapped in single quotes.
		/// </summary>
		public string Format(Type providerType, params string[] operands)
		{
			return "'" + dateProvider.GetCurrentPostingDate().ToString("yyyy-MM-dd") + "'";
		}

		/// <summary>
		/// The date is read when the criteria is converted, so the expression carries that date as
		/// a fixed constant.
		/// </summary>
		Expression ICustomFunctionOperatorConvertibleToExpression.Convert(ICriteriaToExpressionConverter converter, params Expression[] operands)
		{
			return Expression.Constant(dateProvider.GetCurrentPostingDate());
		}
		#endregion
	}
}
