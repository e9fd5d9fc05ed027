// Plain stand-in for the DevExpress criteria tree (DevExpress.Data.Filtering): operators built as
// objects, their copies and their text in the criteria language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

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

    public enum GroupOperatorType
    {
        And
    }

    public enum UnaryOperatorType
    {
        Not
    }

    public class CriteriaOperatorCollection : List<CriteriaOperator>
    {
        public CriteriaOperatorCollection(IEnumerable<CriteriaOperator> operands) : base(operands)
        {
        }

        internal CriteriaOperatorCollection Copy() => new CriteriaOperatorCollection(this.Select(CriteriaOperator.Clone));

        internal string Join(string separator) => string.Join(separator, this.Select(o => o?.ToString() ?? "null"));
    }

    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName)
        {
            this.PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        protected override CriteriaOperator CloneCore() => new OperandProperty(this.PropertyName);

        public override string ToString() => $"[{this.PropertyName}]";
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue(object value)
        {
            this.Value = value;
        }

        public object Value { get; set; }

        protected override CriteriaOperator CloneCore() => new OperandValue(this.Value);

        public override string ToString()
        {
            switch (this.Value)
            {
                case null: return "null";
                case string text: return $"'{text.Replace("'", "''")}'";
                case DateTime date: return $"#{date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}#";
                default: return Convert.ToString(this.Value, CultureInfo.InvariantCulture);
            }
        }
    }

    public class BinaryOperator : CriteriaOperator
    {
        private static readonly string[] Symbols = { "=", "<>", ">", "<", "<=", ">=" };

        public BinaryOperator(CriteriaOperator leftOperand, CriteriaOperator rightOperand, BinaryOperatorType operatorType)
        {
            this.LeftOperand = leftOperand;
            this.RightOperand = rightOperand;
            this.OperatorType = operatorType;
        }

        public CriteriaOperator LeftOperand { get; set; }

        public CriteriaOperator RightOperand { get; set; }

        public BinaryOperatorType OperatorType { get; set; }

        protected override CriteriaOperator CloneCore() => new BinaryOperator(Clone(this.LeftOperand), Clone(this.RightOperand), this.OperatorType);

        public override string ToString() => $"{this.LeftOperand} {Symbols[(int)this.OperatorType]} {this.RightOperand}";
    }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator(GroupOperatorType operatorType, params CriteriaOperator[] operands)
        {
            this.OperatorType = operatorType;
            this.Operands = new CriteriaOperatorCollection(operands);
        }

        public GroupOperatorType OperatorType { get; set; }

        public CriteriaOperatorCollection Operands { get; private set; }

        protected override CriteriaOperator CloneCore() => new GroupOperator(this.OperatorType) { Operands = this.Operands.Copy() };

        public override string ToString() => $"({this.Operands.Join($" {this.OperatorType} ")})";
    }

    /// <summary>
    /// A function of the criteria language, e.g. Contains([Name], 'x').
    /// </summary>
    public class FunctionOperator : CriteriaOperator
    {
        public FunctionOperator(string functionName, params CriteriaOperator[] operands)
        {
            this.FunctionName = functionName;
            this.Operands = new CriteriaOperatorCollection(operands);
        }

        public string FunctionName { get; set; }

        public CriteriaOperatorCollection Operands { get; private set; }

        protected override CriteriaOperator CloneCore() => new FunctionOperator(this.FunctionName) { Operands = this.Operands.Copy() };

        public override string ToString() => $"{this.FunctionName}({this.Operands.Join(", ")})";
    }

    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator(UnaryOperatorType operatorType, CriteriaOperator operand)
        {
            this.OperatorType = operatorType;
            this.Operand = operand;
        }

        public UnaryOperatorType OperatorType { get; set; }

        public CriteriaOperator Operand { get; set; }

        protected override CriteriaOperator CloneCore() => new UnaryOperator(this.OperatorType, Clone(this.Operand));

        public override string ToString() => this.OperatorType == UnaryOperatorType.Not ? $"Not {this.Operand}" : $"{this.Operand} Is Null";
    }

    public class BetweenOperator : CriteriaOperator
    {
        public BetweenOperator(CriteriaOperator testExpression, CriteriaOperator beginExpression, CriteriaOperator endExpression)
        {
            this.TestExpression = testExpression;
            this.BeginExpression = beginExpression;
            this.EndExpression = endExpression;
        }

        public CriteriaOperator TestExpression { get; set; }

        public CriteriaOperator BeginExpression { get; set; }

        public CriteriaOperator EndExpression { get; set; }

        protected override CriteriaOperator CloneCore() => new BetweenOperator(Clone(this.TestExpression), Clone(this.BeginExpression), Clone(this.EndExpression));

        public override string ToString() => $"{this.TestExpression} Between({this.BeginExpression}, {this.EndExpression})";
    }

    public class InOperator : CriteriaOperator
    {
        public InOperator(CriteriaOperator leftOperand, params CriteriaOperator[] operands)
        {
            this.LeftOperand = leftOperand;
            this.Operands = new CriteriaOperatorCollection(operands);
        }

        public CriteriaOperator LeftOperand { get; set; }

        public CriteriaOperatorCollection Operands { get; private set; }

        protected override CriteriaOperator CloneCore() => new InOperator(Clone(this.LeftOperand)) { Operands = this.Operands.Copy() };

        public override string ToString() => $"{this.LeftOperand} In ({this.Operands.Join(", ")})";
    }
}
