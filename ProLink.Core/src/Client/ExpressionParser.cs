/*
 * Turns a boolean feature expression of names joined by And, Or, Not and parentheses into prefix
 * order, and records every operand. It scans the tokens right to left with an operator stack, then
 * reverses the output, giving Not the highest precedence, then And, then Or. FeatureExpression
 * walks the resulting PrefixArray to build its evaluation.
 */
using System;
using System.Collections.Generic;

namespace ProLink.Core.Client
{
    public class ExpressionParser
    {
        private string _expression;

        #region "Properties"

        private List<string> _FeatureList;

        protected string[] _PrefixArray;

        public string[] PrefixArray
        {
            get { return _PrefixArray; }
        }

        public List<string> FeatureList
        {
            get { return _FeatureList; }
        }
        #endregion

        #region "Constructors"
        public ExpressionParser()
        { }

        /// <summary>
        /// Parses at once. The parameterless constructor leaves the expression null, so calling
        /// Parse on such an instance throws NullReferenceException.
        /// </summary>
        public ExpressionParser(string expression)
        {
            _expression = expression;
            this.Parse();
        }
        #endregion

        #region "Implementation"
        internal void Parse()
        {
            this._FeatureList = new List<string>();

            // Convert input expression to prefix notation by scanning its tokens in reverse order
            this._expression = this._expression.Replace("(", " ( ");  // Preliminary transformation
            this._expression = this._expression.Replace(")", " ) ");  // Preliminary transformation
            string[] tokens = this._expression.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Array.Reverse(tokens);

            Stack<string> operations = new Stack<string>();
            List<string> output = new List<string>();

            foreach (string token in tokens)
            {
                switch (token)
                {
                    // Scanning backwards meets ")" before its "(", so ")" is pushed as a marker
                    // and "(" pops operators to the output until it. An unmatched "(" empties the
                    // stack, and Pop throws InvalidOperationException.
                    case ")":
                        operations.Push(token);
                        break;
                    case "(":
                        while (true)
                        {
                            string poppedToken = operations.Pop();

                            if (poppedToken == ")")
                                break;
                            output.Add(poppedToken);
                        }
                        break;
                    case "And":
                        // And yields only to a pending Not, while Or flushes both And and Not;
                        // this is what gives And the higher precedence.
                        if (operations.Count > 0 && operations.Peek() == "Not")
                        {
                            string op = operations.Pop();
                            output.Add(op);
                        }
                        operations.Push(token);
                        break;
                    case "Or":
                        if (operations.Count > 0)
                        {
                            while (operations.Count > 0 && (operations.Peek() == "And" || operations.Peek() == "Not"))
                            {
                                string s = operations.Pop();
                                output.Add(s);
                            }
                        }
                        operations.Push(token);
                        break;
                    case "Not":
                        operations.Push(token);
                        break;
                    // Any other token counts as a feature name, including lowercase "and" or "or",
                    // and repeated names are recorded each time.
                    default:
                        _FeatureList.Add(token);
                        output.Add(token);
                        break;
                }
            }

            // Finish processing
            while (operations.Count != 0)
            {
                string op = operations.Pop();
                output.Add(op);
            }
            this._PrefixArray = output.ToArray();
            // Example: "A Or B And C" scans as C, And, B, Or, A and outputs C B And A Or, which
            // reverses to Or A And B C, that is A Or (B And C).
            Array.Reverse(this._PrefixArray);
        }
        #endregion
    }
}
