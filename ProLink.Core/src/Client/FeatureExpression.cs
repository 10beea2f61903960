/*
 * Evaluates a feature expression such as "A And Not B" to true or false against the device's
 * enabled features. Resolve parses the string into prefix order with ExpressionParser, builds a
 * LINQ expression tree in which each operand becomes a call to the device's IsFeatureEnabled, then
 * compiles and runs it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using ProLink.Core.Client;
using ProLink.Core.Util;

namespace ProLink.Core.Client
{
    public class FeatureExpression : IExpression
    {
        private readonly ClientNDDADevice _Device = null;

        public FeatureExpression(ClientNDDADevice device)
        {
            _Device = device;
        }

        bool IsFeatureEnabled(string name)
        {
            return _Device.IsFeatureEnabled(name);
        }

        private Boolean Resolve(string expressionString)
        {
            Guard.StringNotNullOrEmpty(expressionString, "expressionString");

            ExpressionParser parser = new ExpressionParser(expressionString);
            string[] prefixArray = parser.PrefixArray;
            // Every operand becomes an invocation of this lambda with the name as a constant, so
            // the device is queried when the compiled tree runs, not while it is built.
            Expression<Func<string, Boolean>> match = name => IsFeatureEnabled(name);

            Stack<string> operations = new Stack<string>();
            Stack<Expression> conditions = new Stack<Expression>();
            // Walking the prefix array backwards meets both operands before their operator, so
            // each operator can be applied as soon as it appears.
            foreach (string token in Enumerable.Reverse(prefixArray))
            {
                switch (token)
                {
                    case "And":
                    case "Or":
                    case "Not":
                        operations.Push(token);
                        break;
                    default:
                        if (operations.Count > 0 && operations.Peek() == "Not")
                        {
                            operations.Pop();
                            Expression match1Negate = Expression.Not(Expression.Invoke(match, Expression.Constant(token)));
                            conditions.Push(match1Negate);
                        }
                        else
                        {
                            Expression match1 = Expression.Invoke(match, Expression.Constant(token));
                            conditions.Push(match1);
                        }
                        break;
                }

            // Runs after every token, so any pushed operator is folded at once, and the top of the
            // stack, the left operand in the source, becomes operand1. Example: "A Or B And C"
            // arrives as C, B, And, A, Or and builds A OrElse (B AndAlso C).
            while (operations.Count != 0)
            {
                String operationString = operations.Pop();
                switch (operationString)
                {
                    case "And":
                        {
                            Expression operand1 = conditions.Pop();
                            Expression operand2 = conditions.Pop();
                            // AndAlso and OrElse short-circuit, so a false left operand of And, or
                            // a true left operand of Or, skips the device query for the right one.
                            Expression result = Expression.AndAlso(operand1, operand2);
                            conditions.Push(result);
                            break;
                        }
                    case "Or":
                        {
                            Expression operand1 = conditions.Pop();
                            Expression operand2 = conditions.Pop();
                            Expression result = Expression.OrElse(operand1, operand2);
                            conditions.Push(result);
                            break;
                        }
                    case "Not":
                        {
                            Expression operand1 = conditions.Pop();
                            Expression result = Expression.Not(operand1);
                            conditions.Push(result);
                            break;
                        }
                }
            }
            }
            Expression<Func<bool>> query = Expression.Lambda<Func<bool>>(conditions.Pop());
            // The tree is compiled again on every call, so each Evaluate pays the compilation
            // cost.
            return query.Compile()();
        }

        public Boolean Evaluate(string expression)
        {
            return Resolve(expression);
        }
    }
}
