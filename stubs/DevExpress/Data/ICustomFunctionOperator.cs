// Stand-in for DevExpress.Data.Filtering and DevExpress.Data.Linq: a function that filter criteria
// call by its name, evaluated, formatted as text or turned into a LINQ expression.
using System;
using System.Linq.Expressions;

namespace DevExpress.Data.Filtering
{
    public interface ICustomFunctionOperator
    {
        string Name { get; }

        object Evaluate(params object[] operands);

        Type ResultType(params Type[] operands);
    }

    public interface ICustomFunctionOperatorFormattable : ICustomFunctionOperator
    {
        string Format(Type providerType, params string[] operands);
    }

    public interface ICustomFunctionOperatorConvertibleToExpression : ICustomFunctionOperator
    {
        Expression Convert(DevExpress.Data.Linq.ICriteriaToExpressionConverter converter, params Expression[] operands);
    }
}

namespace DevExpress.Data.Linq
{
    /// <summary>
    /// Turns criteria into LINQ expressions.
    /// </summary>
    public interface ICriteriaToExpressionConverter
    {
    }
}
