using System.Globalization;

namespace ZendeTix.Core.Util
{
    /// <summary>
    /// Evaluates an arithmetic expression with + - * / and parentheses, e.g. "375-100" gives 275.
    /// </summary>
    public class FormulaDeal
    {
        string text;
        int pos;

        /// <summary>
        /// Only spaces are stripped, and null or empty input gives 0. * and / bind tighter than +
        /// and -, and each level runs left to right, so "8-2-1" gives 5 and "2+3*4" gives 14.
        /// </summary>
        public decimal SpiltExpression(string expression)
        {
            text = (expression ?? "").Replace(" ", "");
            pos = 0;
            return text.Length == 0 ? 0 : Sum();
        }

        decimal Sum()
        {
            decimal value = Product();
            while (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
                value = text[pos++] == '+' ? value + Product() : value - Product();
            return value;
        }

        decimal Product()
        {
            decimal value = Factor();
            while (pos < text.Length && (text[pos] == '*' || text[pos] == '/'))
                value = text[pos++] == '*' ? value * Factor() : value / Factor();
            return value;
        }

        decimal Factor()
        {
            // Signs can repeat, so "--3" gives 3.
            if (text[pos] == '-') { pos++; return -Factor(); }
            if (text[pos] == '+') { pos++; return Factor(); }
            if (text[pos] == '(')
            {
                pos++;
                decimal inner = Sum();
                // Steps over the closing parenthesis without checking that it is one.
                pos++;
                return inner;
            }
            int start = pos;
            while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
            // An empty run of digits or a number with two dots makes decimal.Parse throw
            // FormatException.
            return decimal.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
        }
    }
}
