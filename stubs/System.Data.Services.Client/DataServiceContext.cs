// Stand-in for the WCF Data Services client (System.Data.Services.Client), written for this program. It has no
// transport: a context answers its entity set queries and service operations in the process, through the two
// methods a derived context overrides; without them a request fails with DataServiceQueryException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace System.Data.Services.Client
{
    public enum MergeOption
    {
        AppendOnly = 0,
        OverwriteChanges = 1,
        PreserveChanges = 2,
        NoTracking = 3
    }

    [Flags]
    public enum SaveChangesOptions
    {
        None = 0,
        Batch = 1,
        ContinueOnError = 2,
        ReplaceOnUpdate = 4
    }

    public class DataServiceContext
    {
        public DataServiceContext(Uri serviceRoot)
        {
            BaseUri = serviceRoot;
        }

        public Uri BaseUri { get; private set; }

        public MergeOption MergeOption { get; set; }

        public SaveChangesOptions SaveChangesDefaultOptions { get; set; }

        /// <summary>
        /// A query over the entity set; each enumeration asks the service again.
        /// </summary>
        public DataServiceQuery<T> CreateQuery<T>(string entitySetName)
        {
            return new DataServiceQuery<T>(this, entitySetName);
        }

        /// <summary>
        /// Runs a request given relative to BaseUri, "Operation?name='value'&amp;...", at once.
        /// </summary>
        public IEnumerable<T> Execute<T>(Uri requestUri)
        {
            string request = requestUri.IsAbsoluteUri ? BaseUri.MakeRelativeUri(requestUri).ToString() : requestUri.OriginalString;
            string[] parts = request.Split(new[] { '?' }, 2);
            var parameters = new Dictionary<string, string>();
            if (parts.Length > 1)
            {
                foreach (string pair in parts[1].Split('&'))
                {
                    string[] nameValue = pair.Split(new[] { '=' }, 2);
                    parameters[Uri.UnescapeDataString(nameValue[0])] = nameValue.Length > 1 ? Uri.UnescapeDataString(nameValue[1]).Trim('\'') : "";
                }
            }
            return ExecuteOperation<T>(parts[0], parameters).ToList();
        }

        internal IEnumerable<T> Query<T>(string entitySetName)
        {
            return QueryEntitySet<T>(entitySetName);
        }

        /// <summary>
        /// The entities of an entity set, as the service returns them.
        /// </summary>
        protected virtual IEnumerable<T> QueryEntitySet<T>(string entitySetName)
        {
            throw new DataServiceQueryException("No data service answers " + entitySetName + " at " + BaseUri);
        }

        /// <summary>
        /// The result of a service operation called with its parameters.
        /// </summary>
        protected virtual IEnumerable<T> ExecuteOperation<T>(string operationName, IDictionary<string, string> parameters)
        {
            throw new DataServiceQueryException("No data service answers " + operationName + " at " + BaseUri);
        }
    }

    /// <summary>
    /// A LINQ query on an entity set: operators composed on it (Where, Skip, Take, ...) run over the entities the
    /// context returns when the query is enumerated.
    /// </summary>
    public class DataServiceQuery<TElement> : IOrderedQueryable<TElement>
    {
        private readonly DataServiceContext _Context;
        private readonly string _EntitySetName;

        internal DataServiceQuery(DataServiceContext context, string entitySetName)
        {
            _Context = context;
            _EntitySetName = entitySetName;
            Expression = Expression.Constant(this);
            Provider = new DataServiceQueryProvider();
        }

        public Type ElementType
        {
            get { return typeof(TElement); }
        }

        public Expression Expression { get; private set; }

        public IQueryProvider Provider { get; private set; }

        internal IQueryable<TElement> Fetch()
        {
            return _Context.Query<TElement>(_EntitySetName).ToList().AsQueryable();
        }

        public IEnumerator<TElement> GetEnumerator()
        {
            return Fetch().GetEnumerator();
        }

        Collections.IEnumerator Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal class DataServiceQueryProvider : IQueryProvider
    {
        public IQueryable<T> CreateQuery<T>(Expression expression)
        {
            return new ComposedQuery<T>(this, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            Type elementType = expression.Type.GetInterfaces().Concat(new[] { expression.Type })
                .First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            return (IQueryable)Activator.CreateInstance(typeof(ComposedQuery<>).MakeGenericType(elementType), this, expression);
        }

        /// <summary>
        /// Fetches each entity set the expression starts from and runs the expression over it in memory.
        /// </summary>
        public TResult Execute<TResult>(Expression expression)
        {
            Expression fetched = new FetchVisitor().Visit(expression);
            return Expression.Lambda<Func<TResult>>(Expression.Convert(fetched, typeof(TResult))).Compile()();
        }

        public object Execute(Expression expression)
        {
            return Execute<object>(expression);
        }

        private class FetchVisitor : ExpressionVisitor
        {
            protected override Expression VisitConstant(ConstantExpression node)
            {
                if (node.Value != null && node.Type.IsGenericType && node.Type.GetGenericTypeDefinition() == typeof(DataServiceQuery<>))
                {
                    object fetched = node.Type.GetMethod("Fetch", Reflection.BindingFlags.Instance | Reflection.BindingFlags.NonPublic).Invoke(node.Value, null);
                    return Expression.Constant(fetched, typeof(IQueryable<>).MakeGenericType(node.Type.GetGenericArguments()));
                }
                return base.VisitConstant(node);
            }
        }
    }

    internal class ComposedQuery<T> : IOrderedQueryable<T>
    {
        public ComposedQuery(DataServiceQueryProvider provider, Expression expression)
        {
            Provider = provider;
            Expression = expression;
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression { get; private set; }

        public IQueryProvider Provider { get; private set; }

        public IEnumerator<T> GetEnumerator()
        {
            return Provider.Execute<IEnumerable<T>>(Expression).GetEnumerator();
        }

        Collections.IEnumerator Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DataServiceQueryException : InvalidOperationException
    {
        public DataServiceQueryException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The service's response to the failed request; none without a transport.
        /// </summary>
        public object Response { get; private set; }
    }
}
