/*
 * Evaluates by recursive descent. EvaluateExpression resets the shared text and position; ParseSum
 * handles + and -, ParseProduct handles * and /, and ParseFactor handles signs, brackets and
 * numbers. Each level calls the next for its operands, which gives precedence. Every method
 * advances one cursor, so calls on one instance must not overlap.
 */
using System;
using System.Globalization;

namespace ExpressionParser
{
    /// <summary>
    /// Evaluates the infix arithmetic text that csPlot builds from numbers and formula operators
    /// (e.g. "1.25 - 1.20"): numbers with '.' decimals, also in exponent form such as "1E-05",
    /// + - * /, signs and brackets; * and / bind before + and -, equal operators go left to right.
    /// </summary>
    public class RPNParser
    {
        string text;
        int position;

        /// <summary>
        /// The last two parameters are not read. Text left after the parse, such as the ')' in
        /// "1)", raises FormatException.
        /// </summary>
        public object EvaluateExpression(string expression, Type resultType, bool unused, object unusedReference)
        {
            text = expression;
            position = 0;
            double value = ParseSum();
            SkipSpaces();
            if (position < text.Length)
            {
                throw new FormatException("Unexpected '" + text[position] + "' at position " + position + " of: " + expression);
            }
            return Convert.ChangeType(value, resultType);
        }

        double ParseSum()
        {
            double value = ParseProduct();
            // Looping instead of recursing on the right keeps equal operators left to right: "5 -
            // 2 - 1" gives (5 - 2) - 1 = 2, not 4.
            while (true)
            {
                if (Accept('+'))
                {
                    value += ParseProduct();
                }
                else if (Accept('-'))
                {
                    value -= ParseProduct();
                }
                else
                {
                    return value;
                }
            }
        }

        double ParseProduct()
        {
            double value = ParseFactor();
            while (true)
            {
                if (Accept('*'))
                {
                    value *= ParseFactor();
                }
                else if (Accept('/'))
                {
                    // Double division does not throw: "1 / 0" yields positive infinity.
                    value /= ParseFactor();
                }
                else
                {
                    return value;
                }
            }
        }

        double ParseFactor()
        {
            // Signs recurse and bind tighter than * and /, so "--2" is 2 and "-2 * 3" is (-2) * 3.
            if (Accept('-'))
            {
                return -ParseFactor();
            }
            if (Accept('+'))
            {
                return ParseFactor();
            }
            if (Accept('('))
            {
                // A bracket restarts at the lowest precedence, so "2 * (1 + 3)" gives 8.
                double value = ParseSum();
                if (!Accept(')'))
                {
                    throw new FormatException("Missing ')' in: " + text);
                }
                return value;
            }

            // A number: digits and '.', then an optional exponent such as E-05.
            SkipSpaces();
            int start = position;
            while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
            {
                position++;
            }
            // An exponent is only read after at least one digit or dot. A factor with no digits,
            // as in "2 *", reaches double.Parse with nothing to parse and fails.
            if (position > start && position < text.Length && (text[position] == 'E' || text[position] == 'e'))
            {
                position++;
                if (position < text.Length && (text[position] == '-' || text[position] == '+'))
                {
                    position++;
                }
                while (position < text.Length && char.IsDigit(text[position]))
                {
                    position++;
                }
            }
            // The invariant culture makes '.' the decimal point on any machine, and
            // NumberStyles.Float accepts the exponent: "1E-05" gives 0.00001.
            return double.Parse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        bool Accept(char symbol)
        {
            SkipSpaces();
            if (position < text.Length && text[position] == symbol)
            {
                position++;
                return true;
            }
            return false;
        }

        void SkipSpaces()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }
    }
}
