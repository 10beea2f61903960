// Stand-in for the OPC UA .NET stack (no registry serves it): the client classes this program calls. The stand-in has
// no transport: Session.Create and the services of a plain Session fail with BadNotConnected. A session sub-class can
// answer the services itself.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.Ua.Client
{
    /// <summary>
    /// Imitates the client session, subscription and browser classes with no transport, so results
    /// come only from session bookkeeping or a sub-class's service overrides.
    /// </summary>
    public class KeepAliveEventArgs : EventArgs { }
    public delegate void KeepAliveEventHandler(Session session, KeepAliveEventArgs e);

    public class PublishErrorEventArgs : EventArgs { }
    public delegate void PublishErrorEventHandler(Session session, PublishErrorEventArgs e);

    public interface INodeCache
    {
        INode Find(ExpandedNodeId nodeId);
    }

    /// <summary>The stand-in's node cache knows a node by its id only.</summary>
    public class NodeCache : INodeCache
    {
        /// <summary>
        /// Any non-null id yields a bare node holding only that id, whether or not it exists; the
        /// stack reads uncached nodes from the server.
        /// </summary>
        public INode Find(ExpandedNodeId nodeId) { return nodeId == null ? null : new Node { NodeId = nodeId }; }
    }

    public class Session
    {
        public Session(ApplicationConfiguration configuration, ConfiguredEndpoint endpoint)
        {
        }

        public int KeepAliveInterval { get; set; }
        public DiagnosticsMasks ReturnDiagnostics { get; set; }
        /// <summary>
        /// Always false, and KeepAlive and PublishError are never raised; the stack reports these
        /// from its keep-alive and publish traffic.
        /// </summary>
        public virtual bool KeepAliveStopped { get { return false; } }
        public INodeCache NodeCache { get; } = new NodeCache();
        public Subscription DefaultSubscription { get; set; } = new Subscription();

        public event EventHandler SessionClosing;
        public event KeepAliveEventHandler KeepAlive;
        public event PublishErrorEventHandler PublishError;
        public event EventHandler SubscriptionsChanged;

        public static Session Create(ApplicationConfiguration configuration, ConfiguredEndpoint endpoint, bool updateBeforeConnect,
            string sessionName, uint sessionTimeout, IUserIdentity identity, IList<string> preferredLocales)
        {
            throw NotConnected();
        }

        public virtual ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, uint requestedMaxReferencesPerNode,
            BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw NotConnected();
        }

        public virtual ResponseHeader Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn,
            ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw NotConnected();
        }

        public virtual ResponseHeader Write(RequestHeader requestHeader, WriteValueCollection nodesToWrite,
            out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw NotConnected();
        }

        public virtual ResponseHeader Call(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall,
            out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw NotConnected();
        }

        /// <summary>
        /// No subscription list is kept, so adding and removing always return true, even where the
        /// stack returns false for a duplicate or unknown one.
        /// </summary>
        public bool AddSubscription(Subscription subscription)
        {
            subscription.Session = this;
            SubscriptionsChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool RemoveSubscription(Subscription subscription)
        {
            subscription.Session = null;
            SubscriptionsChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public StatusCode Close()
        {
            SessionClosing?.Invoke(this, EventArgs.Empty);
            return StatusCodes.Good;
        }

        private static ServiceResultException NotConnected()
        {
            return new ServiceResultException(StatusCodes.BadNotConnected, "The OPC UA stand-in has no transport.");
        }
    }

    public class Subscription
    {
        public Subscription() { }
        /// <summary>
        /// The template is ignored; the stack copies its settings.
        /// </summary>
        public Subscription(Subscription template) { }

        public Session Session { get; internal set; }

        /// <summary>Creating a subscription on the server needs a transport, which the stand-in lacks.</summary>
        public void Create()
        {
            throw new ServiceResultException(StatusCodes.BadNotConnected, "The OPC UA stand-in has no transport.");
        }
    }

    /// <summary>Browses one node through its session's Browse service (the first page of references).</summary>
    public class Browser
    {
        public Browser(Session session) { Session = session; }

        public Session Session { get; set; }
        public ViewDescription View { get; set; }
        public uint MaxReferencesReturned { get; set; }
        public BrowseDirection BrowseDirection { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IncludeSubtypes { get; set; }
        public int NodeClassMask { get; set; }
        public uint ResultMask { get; set; }
        public bool ContinueUntilDone { get; set; }

        public ReferenceDescriptionCollection Browse(NodeId nodeId)
        {
            BrowseDescriptionCollection nodesToBrowse = new BrowseDescriptionCollection
            {
                new BrowseDescription
                {
                    NodeId = nodeId, BrowseDirection = BrowseDirection, ReferenceTypeId = ReferenceTypeId,
                    IncludeSubtypes = IncludeSubtypes, NodeClassMask = (uint)NodeClassMask, ResultMask = ResultMask
                }
            };

            BrowseResultCollection results;
            DiagnosticInfoCollection diagnosticInfos;
            Session.Browse(null, View, MaxReferencesReturned, nodesToBrowse, out results, out diagnosticInfos);
            ClientBase.ValidateResponse(results, nodesToBrowse);

            if (StatusCode.IsBad(results[0].StatusCode))
            {
                throw new ServiceResultException(results[0].StatusCode.Code);
            }
            return results[0].References;
        }
    }

    public static class ClientBase
    {
        public static void ValidateResponse(IList response, IList request)
        {
            if (response == null || request == null || response.Count != request.Count)
            {
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "The server returned a list without the expected number of elements.");
            }
        }

        public static void ValidateDiagnosticInfos(DiagnosticInfoCollection response, IList request)
        {
            if (response != null && response.Count > 0 && response.Count != request.Count)
            {
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "The server forgot to fill in the DiagnosticInfos array correctly.");
            }
        }
    }
}
