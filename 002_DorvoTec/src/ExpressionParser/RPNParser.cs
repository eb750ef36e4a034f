using System;
using CodingSeb.ExpressionEvaluator;

namespace ExpressionParser
{
    /// <summary>
    /// Evaluates the infix arithmetic text that csPlot builds from numbers and formula operators
    /// (e.g. "1.25 - 1.20", brackets, * and /), using the CodingSeb.ExpressionEvaluator package.
    /// Whole numbers are evaluated as doubles, so "3/2" gives 1.5.
    /// </summary>
    public class RPNParser
    {
        ExpressionEvaluator evaluator = new ExpressionEvaluator { OptionForceIntegerNumbersEvaluationsAsDoubleByDefault = true };

        public object EvaluateExpression(string expression, Type resultType, bool unused, object unusedReference)
        {
            return Convert.ChangeType(evaluator.Evaluate(expression), resultType);
        }
    }
}
