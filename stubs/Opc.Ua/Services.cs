// Stand-in for the OPC UA .NET stack (no registry serves it): service requests and results, endpoints and the application configuration.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Opc.Ua
{
    /// <summary>
    /// Requests and results are plain property bags. CustomNodeManager sets the Processed flags on
    /// read, write and call entries so that each entry is handled by one node manager only.
    /// </summary>
    public class RequestHeader
    {
        /// <summary>Names the session the request comes from (the stand-in keeps no session table).</summary>
        public NodeId AuthenticationToken { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class ResponseHeader
    {
        public StatusCode ServiceResult { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class ReadValueId
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; }
        public NumericRange ParsedIndexRange { get; set; }
        public QualifiedName DataEncoding { get; set; }
        /// <summary>Set by the node manager that handles the entry.</summary>
        public bool Processed { get; set; }
    }

    public class ReadValueIdCollection : List<ReadValueId> { }

    public class WriteValue
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; }
        public string IndexRange { get; set; }
        public NumericRange ParsedIndexRange { get; set; }
        public DataValue Value { get; set; }
        public bool Processed { get; set; }
    }

    public class WriteValueCollection : List<WriteValue> { }

    public class CallMethodRequest
    {
        public NodeId ObjectId { get; set; }
        public NodeId MethodId { get; set; }
        public VariantCollection InputArguments { get; set; } = new VariantCollection();
        public bool Processed { get; set; }
    }

    public class CallMethodRequestCollection : List<CallMethodRequest> { }

    public class CallMethodResult
    {
        public StatusCode StatusCode { get; set; }
        public VariantCollection OutputArguments { get; set; } = new VariantCollection();
    }

    public class CallMethodResultCollection : List<CallMethodResult> { }

    public class ViewDescription { }

    public class BrowseDescription
    {
        public NodeId NodeId { get; set; }
        public BrowseDirection BrowseDirection { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IncludeSubtypes { get; set; }
        public uint NodeClassMask { get; set; }
        public uint ResultMask { get; set; }
    }

    public class BrowseDescriptionCollection : List<BrowseDescription> { }

    public class ReferenceDescription
    {
        public ExpandedNodeId NodeId { get; set; }
        public QualifiedName BrowseName { get; set; }
    }

    public class ReferenceDescriptionCollection : List<ReferenceDescription> { }

    public class BrowseResult
    {
        public StatusCode StatusCode { get; set; }
        public ReferenceDescriptionCollection References { get; set; } = new ReferenceDescriptionCollection();
    }

    public class BrowseResultCollection : List<BrowseResult> { }

    public interface IReference
    {
    }

    /// <summary>A node as a client sees it.</summary>
    public interface INode
    {
        ExpandedNodeId NodeId { get; }
    }

    public class Node : INode
    {
        public ExpandedNodeId NodeId { get; set; }
    }

    public class Argument
    {
        public Argument(string name, NodeId dataType)
        {
            Name = name; DataType = dataType;
        }

        public string Name { get; set; }
        public NodeId DataType { get; set; }
    }

    public class SignatureData { }
    public class SignedSoftwareCertificateCollection : List<object> { }
    public class ExtensionObject { }
    public interface IUserIdentity { }

    public class EndpointDescription
    {
        public string EndpointUrl { get; set; }
        public MessageSecurityMode SecurityMode { get; set; }
        public byte SecurityLevel { get; set; }
    }

    public class EndpointDescriptionCollection : List<EndpointDescription> { }

    public class EndpointConfiguration
    {
        public int OperationTimeout { get; set; } = 120000;

        public static EndpointConfiguration Create() { return new EndpointConfiguration(); }
        /// <summary>
        /// The application configuration is ignored here, whereas the library copies its transport
        /// quotas and operation timeout into the new endpoint configuration.
        /// </summary>
        public static EndpointConfiguration Create(ApplicationConfiguration applicationConfiguration) { return new EndpointConfiguration(); }
    }

    public class ConfiguredEndpointCollection : List<ConfiguredEndpoint> { }

    public class ConfiguredEndpoint
    {
        public ConfiguredEndpoint(ConfiguredEndpointCollection collection, EndpointDescription description, EndpointConfiguration configuration)
        {
            // collection and configuration are dropped and only the description is kept, unlike
            // the library, which keeps the configuration as the endpoint's Configuration.
            Description = description;
        }

        public EndpointDescription Description { get; private set; }
    }

    /// <summary>
    /// The discovery client of the stand-in: it has no transport, so asking a server for its endpoints fails
    /// with BadNotConnected.
    /// </summary>
    public class DiscoveryClient : IDisposable
    {
        private readonly Uri m_uri;

        private DiscoveryClient(Uri uri) { m_uri = uri; }

        public static DiscoveryClient Create(Uri discoveryUrl, EndpointConfiguration configuration) { return new DiscoveryClient(discoveryUrl); }

        public EndpointDescriptionCollection GetEndpoints(StringCollection profileUris)
        {
            throw new ServiceResultException(StatusCodes.BadNotConnected, "The OPC UA stand-in has no transport: " + m_uri);
        }

        public void Dispose() { }
    }

    public class ServerConfiguration
    {
        public StringCollection BaseAddresses { get; set; } = new StringCollection();
    }

    public class ApplicationConfiguration
    {
        public string ApplicationName { get; set; }
        public string ApplicationUri { get; set; }
        public ApplicationType ApplicationType { get; set; }
        public ServerConfiguration ServerConfiguration { get; set; } = new ServerConfiguration();
        public CertificateValidator CertificateValidator { get; set; } = new CertificateValidator();
    }

    public delegate void CertificateValidationEventHandler(CertificateValidator validator, CertificateValidationEventArgs e);

    public class CertificateValidationEventArgs : EventArgs
    {
        public ServiceResult Error { get; set; }
        public bool Accept { get; set; }
    }

    /// <summary>Holds the handlers asked about untrusted certificates (the stand-in checks no certificates).</summary>
    public class CertificateValidator
    {
        public event CertificateValidationEventHandler CertificateValidation;

        internal bool HasHandlers { get { return CertificateValidation != null; } }
    }

    public class EncodeableFactory
    {
        private readonly List<Assembly> m_assemblies = new List<Assembly>();

        public void AddEncodeableTypes(Assembly assembly)
        {
            // The assembly is only recorded, once. The library also scans it for encodeable types
            // and registers them so that messages of those types can be decoded, which never
            // happens in this stub.
            if (!m_assemblies.Contains(assembly)) m_assemblies.Add(assembly);
        }
    }

    public class ServiceMessageContext
    {
        public NamespaceTable NamespaceUris { get; set; } = new NamespaceTable();
        public EncodeableFactory Factory { get; set; } = new EncodeableFactory();
    }
}
