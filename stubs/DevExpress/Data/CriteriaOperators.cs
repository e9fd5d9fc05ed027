// Plain stand-in for the DevExpress criteria tree (DevExpress.Data.Filtering): the operator kinds
// and their operands, as callers type-test and read them. Only CriteriaOperator.Parse creates a
// criterion here (a plain text one), so these kinds are never built.
using System.Collections.Generic;

namespace DevExpress.Data.Filtering
{
    public enum BinaryOperatorType
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        LessOrEqual,
        GreaterOrEqual
    }

    public class CriteriaOperatorCollection : List<CriteriaOperator>
    {
    }

    public class OperandProperty : CriteriaOperator
    {
        public string PropertyName { get; set; }
    }

    public class OperandValue : CriteriaOperator
    {
        public object Value { get; set; }
    }

    public class BinaryOperator : CriteriaOperator
    {
        public CriteriaOperator LeftOperand { get; set; }

        public CriteriaOperator RightOperand { get; set; }

        public BinaryOperatorType OperatorType { get; set; }
    }

    public class GroupOperator : CriteriaOperator
    {
        public CriteriaOperatorCollection Operands { get; } = new CriteriaOperatorCollection();
    }

    /// <summary>
    /// A function of the criteria language, e.g. Contains([Name], 'x').
    /// </summary>
    public class FunctionOperator : CriteriaOperator
    {
        public CriteriaOperatorCollection Operands { get; } = new CriteriaOperatorCollection();
    }

    public class UnaryOperator : CriteriaOperator
    {
        public CriteriaOperator Operand { get; set; }
    }

    public class BetweenOperator : CriteriaOperator
    {
        public CriteriaOperator TestExpression { get; set; }

        public CriteriaOperator BeginExpression { get; set; }

        public CriteriaOperator EndExpression { get; set; }
    }

    public class InOperator : CriteriaOperator
    {
        public CriteriaOperator LeftOperand { get; set; }

        public CriteriaOperatorCollection Operands { get; } = new CriteriaOperatorCollection();
    }
}
