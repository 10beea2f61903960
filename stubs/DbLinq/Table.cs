// Stand-in for DbLinq's Table and query translation, written for this program: a query over a table reads the
// table's rows (narrowed in SQL by the plain column equalities of its first filter) and runs the whole query over
// them in memory. As in SQL, a filter that reaches through a missing association is false, not an error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DbLinq.Data.Linq
{
    public sealed class Table<TEntity> : IQueryable<TEntity>, IOrderedQueryable<TEntity>, ITable where TEntity : class
    {
        private readonly DataContext _Context;
        private readonly QueryProvider _Provider;

        internal Table(DataContext context)
        {
            _Context = context;
            _Provider = new QueryProvider();
        }

        public DataContext Context
        {
            get { return _Context; }
        }

        /// <summary>Queues the entity; SubmitChanges inserts it.</summary>
        public void InsertOnSubmit(TEntity entity)
        {
            _Context.InsertOnSubmit(entity);
        }

        public void InsertAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            foreach (TSubEntity entity in entities)
            {
                InsertOnSubmit(entity);
            }
        }

        public Type ElementType
        {
            get { return typeof(TEntity); }
        }

        public Expression Expression
        {
            get { return Expression.Constant(this); }
        }

        public IQueryProvider Provider
        {
            get { return _Provider; }
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return _Context.Load<TEntity>(null).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        IQueryable ITable.Load(IList<KeyValuePair<string, object>> where)
        {
            return _Context.Load<TEntity>(where).AsQueryable();
        }

        MetaTable ITable.Meta
        {
            get { return MetaTable.Get(typeof(TEntity)); }
        }
    }

    internal interface ITable
    {
        IQueryable Load(IList<KeyValuePair<string, object>> where);

        MetaTable Meta { get; }
    }

    internal sealed class Query<T> : IOrderedQueryable<T>
    {
        private readonly QueryProvider _Provider;
        private readonly Expression _Expression;

        public Query(QueryProvider provider, Expression expression)
        {
            _Provider = provider;
            _Expression = expression;
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return _Expression; }
        }

        public IQueryProvider Provider
        {
            get { return _Provider; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new EnumerableQuery<T>(QueryRewriter.Rewrite(_Expression)).AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal sealed class QueryProvider : IQueryProvider
    {
        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new Query<TElement>(this, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            Type elementType = expression.Type.GetInterfaces().Concat(new[] { expression.Type })
                .First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            return (IQueryable)Activator.CreateInstance(typeof(Query<>).MakeGenericType(elementType), this, expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            Expression rewritten = QueryRewriter.Rewrite(expression);
            return Expression.Lambda<Func<TResult>>(rewritten).Compile()();
        }

        public object Execute(Expression expression)
        {
            Expression rewritten = QueryRewriter.Rewrite(expression);
            return Expression.Lambda(rewritten).Compile().DynamicInvoke();
        }
    }

    /// <summary>
    /// Replaces each table by its rows (as a LINQ to Objects query) and makes each lambda of the query give its
    /// default value where it meets a null association.
    /// </summary>
    internal sealed class QueryRewriter : ExpressionVisitor
    {
        private static readonly HashSet<string> FilterMethods = new HashSet<string>
        {
            "Where", "First", "FirstOrDefault", "Single", "SingleOrDefault", "Last", "LastOrDefault", "Any", "Count", "LongCount"
        };

        public static Expression Rewrite(Expression expression)
        {
            return new QueryRewriter().Visit(expression);
        }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            if (node.Method.DeclaringType == typeof(Queryable) && node.Arguments.Count > 0)
            {
                var table = node.Arguments[0] is ConstantExpression ? ((ConstantExpression)node.Arguments[0]).Value as ITable : null;
                var arguments = new List<Expression>();
                for (int i = 0; i < node.Arguments.Count; i++)
                {
                    Expression argument = node.Arguments[i];
                    if (i == 0 && table != null)
                    {
                        LambdaExpression filter = FilterMethods.Contains(node.Method.Name) && node.Arguments.Count == 2
                            ? StripQuotes(node.Arguments[1]) as LambdaExpression : null;
                        arguments.Add(Expression.Constant(table.Load(Narrowing(table.Meta, filter)), argument.Type.IsAssignableFrom(typeof(IQueryable<>).MakeGenericType(table.Meta.Type)) ? argument.Type : typeof(IQueryable<>).MakeGenericType(table.Meta.Type)));
                    }
                    else if (argument.NodeType == ExpressionType.Quote)
                    {
                        arguments.Add(Expression.Quote(NullSafe((LambdaExpression)StripQuotes(argument))));
                    }
                    else
                    {
                        arguments.Add(Visit(argument));
                    }
                }
                return Expression.Call(node.Object, node.Method, arguments);
            }
            return base.VisitMethodCall(node);
        }

        protected override Expression VisitConstant(ConstantExpression node)
        {
            var table = node.Value as ITable;
            if (table != null)
            {
                Type queryable = typeof(IQueryable<>).MakeGenericType(table.Meta.Type);
                return Expression.Constant(table.Load(null), queryable);
            }
            return base.VisitConstant(node);
        }

        private static Expression StripQuotes(Expression expression)
        {
            while (expression.NodeType == ExpressionType.Quote)
            {
                expression = ((UnaryExpression)expression).Operand;
            }
            return expression;
        }

        /// <summary>The body runs inside a guard that turns a NullReferenceException into the default value.</summary>
        private LambdaExpression NullSafe(LambdaExpression lambda)
        {
            Expression body = Visit(lambda.Body);
            MethodInfo guard = typeof(QueryRewriter).GetMethod("Guard", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(body.Type);
            Expression guarded = Expression.Call(guard, Expression.Lambda(typeof(Func<>).MakeGenericType(body.Type), body));
            return Expression.Lambda(lambda.Type, guarded, lambda.Parameters);
        }

        private static T Guard<T>(Func<T> body)
        {
            try
            {
                return body();
            }
            catch (NullReferenceException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// The column equalities (x.Column == value, x.Association.Key == value) joined by && in a filter, as SQL
        /// conditions that every matching row meets. The filter itself still runs on the rows read.
        /// </summary>
        private static IList<KeyValuePair<string, object>> Narrowing(MetaTable table, LambdaExpression filter)
        {
            var result = new List<KeyValuePair<string, object>>();
            if (filter == null || filter.Parameters.Count != 1)
            {
                return result;
            }
            var terms = new Stack<Expression>();
            terms.Push(filter.Body);
            while (terms.Count > 0)
            {
                Expression term = terms.Pop();
                if (term.NodeType == ExpressionType.AndAlso)
                {
                    terms.Push(((BinaryExpression)term).Left);
                    terms.Push(((BinaryExpression)term).Right);
                    continue;
                }
                Expression left = null, right = null;
                if (term.NodeType == ExpressionType.Equal)
                {
                    left = ((BinaryExpression)term).Left;
                    right = ((BinaryExpression)term).Right;
                }
                else if (term is MethodCallExpression call && call.Method.Name == "Equals" && call.Object != null &&
                         call.Arguments.Count == 1 && call.Object.Type == typeof(string))
                {
                    left = call.Object;
                    right = call.Arguments[0];
                }
                if (left == null)
                {
                    continue;
                }
                string column = ColumnOf(table, filter.Parameters[0], Unconvert(left));
                Expression valueSide = right;
                if (column == null)
                {
                    column = ColumnOf(table, filter.Parameters[0], Unconvert(right));
                    valueSide = left;
                }
                if (column == null || UsesParameter(valueSide, filter.Parameters[0]))
                {
                    continue;
                }
                object value;
                try
                {
                    value = Expression.Lambda<Func<object>>(Expression.Convert(valueSide, typeof(object))).Compile()();
                }
                catch (Exception)
                {
                    continue;
                }
                if (value is string || value is int || value is long || value is short || value is byte)
                {
                    result.Add(new KeyValuePair<string, object>(column, value));
                }
            }
            return result;
        }

        private static Expression Unconvert(Expression expression)
        {
            while (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.ConvertChecked)
            {
                expression = ((UnaryExpression)expression).Operand;
            }
            return expression;
        }

        private static string ColumnOf(MetaTable table, ParameterExpression parameter, Expression expression)
        {
            var member = expression as MemberExpression;
            if (member == null)
            {
                return null;
            }
            if (member.Expression == parameter)
            {
                MetaColumn column = table.GetColumn(member.Member.Name);
                return column != null ? column.ColumnName : null;
            }
            var owner = member.Expression as MemberExpression;
            if (owner != null && owner.Expression == parameter)
            {
                MetaAssociation association = table.GetAssociation(owner.Member.Name);
                if (association != null && !association.IsMany && association.OtherKey.Length == 1 &&
                    association.OtherKey[0] == member.Member.Name && association.ThisKey.Length == 1)
                {
                    MetaColumn column = table.GetColumn(association.ThisKey[0]);
                    return column != null ? column.ColumnName : null;
                }
            }
            return null;
        }

        private static bool UsesParameter(Expression expression, ParameterExpression parameter)
        {
            var finder = new ParameterFinder(parameter);
            finder.Visit(expression);
            return finder.Found;
        }

        private sealed class ParameterFinder : ExpressionVisitor
        {
            private readonly ParameterExpression _Parameter;

            public ParameterFinder(ParameterExpression parameter)
            {
                _Parameter = parameter;
            }

            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                if (node == _Parameter)
                {
                    Found = true;
                }
                return node;
            }
        }
    }
}
