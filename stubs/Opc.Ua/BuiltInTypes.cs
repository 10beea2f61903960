// Stand-in for the OPC UA .NET stack (no registry serves it): the built-in types, ids and service structures this program calls.
using System;
using System.Collections.Generic;

namespace Opc.Ua
{
    /// <summary>
    /// Only a subset of the OPC UA stack's types and members is here, mostly bare data holders:
    /// node ids can be built and parsed only as numeric or string ids, and StatusCodes,
    /// DataTypeIds, Objects, AccessLevels, ValueRanks and DiagnosticsMasks hold only a few of the
    /// stack's values.
    /// </summary>
    public enum IdType { Numeric, String, Guid, Opaque }

    /// <summary>A node id: a namespace index and a numeric or string identifier.</summary>
    public class NodeId : IEquatable<NodeId>
    {
        public NodeId() { IdType = IdType.Numeric; Identifier = 0u; }
        public NodeId(uint value) : this(value, 0) { }
        public NodeId(uint value, ushort namespaceIndex) { IdType = IdType.Numeric; Identifier = value; NamespaceIndex = namespaceIndex; }
        public NodeId(string value, ushort namespaceIndex) { IdType = IdType.String; Identifier = value; NamespaceIndex = namespaceIndex; }

        public ushort NamespaceIndex { get; private set; }
        public IdType IdType { get; private set; }
        public object Identifier { get; private set; }

        public static bool IsNull(NodeId nodeId)
        {
            // Only a numeric zero in namespace 0 counts as null here, whereas the stack also
            // counts an empty string, Guid or opaque identifier in namespace 0 as a null node id.
            return ReferenceEquals(nodeId, null) || (nodeId.IdType == IdType.Numeric && nodeId.NamespaceIndex == 0 && (uint)nodeId.Identifier == 0);
        }

        /// <summary>A node id in the namespace that the table gives the URI.</summary>
        public static NodeId Create(object identifier, string namespaceUri, NamespaceTable namespaceTable)
        {
            int index = namespaceTable == null ? -1 : namespaceTable.GetIndex(namespaceUri);
            if (index < 0)
            {
                throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Namespace not in the table: " + namespaceUri);
            }
            return identifier is uint numeric ? new NodeId(numeric, (ushort)index) : new NodeId(Convert.ToString(identifier), (ushort)index);
        }

        /// <summary>Parses "i=85", "ns=2;i=140" or "ns=2;s=Name".</summary>
        public static NodeId Parse(string text)
        {
            ushort ns = 0;
            if (text.StartsWith("ns=", StringComparison.Ordinal))
            {
                int semicolon = text.IndexOf(';');
                ns = ushort.Parse(text.Substring(3, semicolon - 3));
                text = text.Substring(semicolon + 1);
            }
            // Only the i= and s= forms are read; the stack also parses g= (Guid) and b= (opaque)
            // identifiers.
            if (text.StartsWith("i=", StringComparison.Ordinal))
            {
                return new NodeId(uint.Parse(text.Substring(2)), ns);
            }
            if (text.StartsWith("s=", StringComparison.Ordinal))
            {
                return new NodeId(text.Substring(2), ns);
            }
            throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Cannot parse node id: " + text);
        }

        public static implicit operator NodeId(uint value) { return new NodeId(value); }

        public bool Equals(NodeId other)
        {
            return !ReferenceEquals(other, null) && NamespaceIndex == other.NamespaceIndex && IdType == other.IdType && Equals(Identifier, other.Identifier);
        }

        public override bool Equals(object obj) { return Equals(obj as NodeId); }
        public override int GetHashCode() { return HashCode.Combine(NamespaceIndex, IdType, Identifier); }

        public static bool operator ==(NodeId a, NodeId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(NodeId a, NodeId b) { return !(a == b); }

        public override string ToString()
        {
            string id = (IdType == IdType.Numeric ? "i=" : "s=") + Identifier;
            return NamespaceIndex == 0 ? id : "ns=" + NamespaceIndex + ";" + id;
        }
    }

    /// <summary>A node id that may name its namespace by URI.</summary>
    public class ExpandedNodeId
    {
        public ExpandedNodeId(uint value, string namespaceUri) { InnerNodeId = new NodeId(value); NamespaceUri = namespaceUri; }
        public ExpandedNodeId(NodeId nodeId) { InnerNodeId = nodeId; }

        public NodeId InnerNodeId { get; private set; }
        public string NamespaceUri { get; private set; }
        public object Identifier { get { return InnerNodeId.Identifier; } }

        /// <summary>Parses a node id, or "nsu=URI;i=140" / "nsu=URI;s=Name".</summary>
        public static ExpandedNodeId Parse(string text)
        {
            if (!text.StartsWith("nsu=", StringComparison.Ordinal))
            {
                return new ExpandedNodeId(NodeId.Parse(text));
            }
            int semicolon = text.IndexOf(';');
            return new ExpandedNodeId(NodeId.Parse(text.Substring(semicolon + 1))) { NamespaceUri = text.Substring(4, semicolon - 4) };
        }

        /// <summary>The node id with the namespace URI turned into the table's index.</summary>
        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable)
        {
            if (nodeId == null) return null;
            // This stub has no server index. A namespace URI missing from the table makes
            // NodeId.Create throw a ServiceResultException here, whereas the stack's ToNodeId
            // returns null in that case.
            if (string.IsNullOrEmpty(nodeId.NamespaceUri)) return nodeId.InnerNodeId;
            return NodeId.Create(nodeId.InnerNodeId.Identifier, nodeId.NamespaceUri, namespaceTable);
        }

        public static implicit operator ExpandedNodeId(NodeId nodeId) { return nodeId == null ? null : new ExpandedNodeId(nodeId); }
        public static explicit operator NodeId(ExpandedNodeId nodeId) { return nodeId == null ? null : nodeId.InnerNodeId; }

        public override string ToString() { return string.IsNullOrEmpty(NamespaceUri) ? InnerNodeId.ToString() : "nsu=" + NamespaceUri + ";" + InnerNodeId; }
    }

    public class QualifiedName : IEquatable<QualifiedName>
    {
        public QualifiedName(string name) : this(name, 0) { }
        public QualifiedName(string name, ushort namespaceIndex) { Name = name; NamespaceIndex = namespaceIndex; }

        public string Name { get; private set; }
        public ushort NamespaceIndex { get; private set; }

        public static bool IsNull(QualifiedName name) { return name == null || string.IsNullOrEmpty(name.Name); }

        public bool Equals(QualifiedName other) { return other != null && other.Name == Name && other.NamespaceIndex == NamespaceIndex; }
        public override bool Equals(object obj) { return Equals(obj as QualifiedName); }
        public override int GetHashCode() { return HashCode.Combine(Name, NamespaceIndex); }

        /// <summary>"2:Name" outside namespace 0, the form the clients match browse names by.</summary>
        public override string ToString() { return NamespaceIndex == 0 ? Name : NamespaceIndex + ":" + Name; }
    }

    public class LocalizedText
    {
        public LocalizedText(string text) { Text = text; }
        public string Text { get; private set; }
        public override string ToString() { return Text; }
    }

    /// <summary>The namespace URIs of a server; a node id's namespace index points into it.</summary>
    public class NamespaceTable
    {
        private readonly List<string> m_strings = new List<string>();

        public NamespaceTable() { m_strings.Add(Namespaces.OpcUa); }

        public int Append(string value)
        {
            m_strings.Add(value);
            return m_strings.Count - 1;
        }

        public int GetIndex(string value) { return m_strings.IndexOf(value); }

        public ushort GetIndexOrAppend(string value)
        {
            int index = GetIndex(value);
            return (ushort)(index >= 0 ? index : Append(value));
        }
    }

    public static class Namespaces
    {
        public const string OpcUa = "http://opcfoundation.org/UA/";
    }

    public struct StatusCode
    {
        public StatusCode(uint code) { Code = code; }

        public uint Code { get; set; }

        public static bool IsGood(StatusCode code) { return (code.Code & 0xC0000000) == 0; }
        public static bool IsBad(StatusCode code) { return (code.Code & 0x80000000) != 0; }

        public static implicit operator StatusCode(uint code) { return new StatusCode(code); }

        /// <summary>
        /// This prints only the hexadecimal code, whereas the stack's StatusCode text gives the
        /// code's symbolic name.
        /// </summary>
        public override string ToString() { return string.Format("0x{0:X8}", Code); }
    }

    public static class StatusCodes
    {
        public const uint Good = 0x00000000;
        public const uint Uncertain = 0x40000000;
        public const uint Bad = 0x80000000;
        public const uint BadUnexpectedError = 0x80010000;
        public const uint BadCommunicationError = 0x80050000;
        public const uint BadNothingToDo = 0x800F0000;
        public const uint BadRequestHeaderInvalid = 0x802A0000;
        public const uint BadNodeIdInvalid = 0x80330000;
        public const uint BadNodeIdUnknown = 0x80340000;
        public const uint BadAttributeIdInvalid = 0x80350000;
        public const uint BadNotWritable = 0x803B0000;
        public const uint BadNotImplemented = 0x80400000;
        public const uint BadWriteNotSupported = 0x80730000;
        public const uint BadMethodInvalid = 0x80750000;
        public const uint BadArgumentsMissing = 0x80760000;
        public const uint BadNotConnected = 0x808A0000;
        public const uint BadNoDataAvailable = 0x809B0000;
    }

    public class ServiceResult
    {
        public static readonly ServiceResult Good = new ServiceResult(StatusCodes.Good);

        public ServiceResult(StatusCode code) : this(code, null) { }
        public ServiceResult(StatusCode code, string localizedText) { StatusCode = code; LocalizedText = localizedText; }

        public StatusCode StatusCode { get; private set; }
        public string LocalizedText { get; private set; }

        public override string ToString() { return StatusCode + (LocalizedText == null ? "" : " " + LocalizedText); }
    }

    public class ServiceResultException : Exception
    {
        public ServiceResultException(uint statusCode) : this(statusCode, null) { }
        public ServiceResultException(uint statusCode, string message) : base(message) { StatusCode = statusCode; }
        public uint StatusCode { get; private set; }
    }

    /// <summary>A Guid as OPC UA carries it.</summary>
    public struct Uuid : IEquatable<Uuid>
    {
        public static readonly Uuid Empty = new Uuid(Guid.Empty);

        private readonly Guid m_guid;

        public Uuid(Guid guid) { m_guid = guid; }

        public bool Equals(Uuid other) { return m_guid == other.m_guid; }
        public override bool Equals(object obj) { return obj is Uuid other && Equals(other); }
        public override int GetHashCode() { return m_guid.GetHashCode(); }
        public static bool operator ==(Uuid a, Uuid b) { return a.Equals(b); }
        public static bool operator !=(Uuid a, Uuid b) { return !a.Equals(b); }
        public static implicit operator Guid(Uuid value) { return value.m_guid; }
        public override string ToString() { return m_guid.ToString(); }
    }

    public struct Variant
    {
        public Variant(object value) { Value = value; }
        public object Value { get; set; }
        public override string ToString() { return Convert.ToString(Value); }
    }

    public class VariantCollection : List<Variant> { }

    public class DiagnosticInfo
    {
        public DiagnosticInfo() { SymbolicId = -1; NamespaceUri = -1; Locale = -1; LocalizedText = -1; }

        public DiagnosticInfo(int symbolicId, int namespaceUri, int locale, int localizedText, string additionalInfo)
        {
            SymbolicId = symbolicId; NamespaceUri = namespaceUri; Locale = locale; LocalizedText = localizedText; AdditionalInfo = additionalInfo;
        }

        public int SymbolicId { get; set; }
        public int NamespaceUri { get; set; }
        public int Locale { get; set; }
        public int LocalizedText { get; set; }
        public string AdditionalInfo { get; set; }
        public StatusCode InnerStatusCode { get; set; }
    }

    public class DiagnosticInfoCollection : List<DiagnosticInfo> { }

    public class StatusCodeCollection : List<StatusCode> { }

    public class StringCollection : List<string>
    {
        public StringCollection() { }
        public StringCollection(IEnumerable<string> values) : base(values) { }
    }

    public class DataValue
    {
        public object Value { get; set; }
        public StatusCode StatusCode { get; set; }
        public DateTime SourceTimestamp { get; set; }
        public DateTime ServerTimestamp { get; set; }
    }

    public class DataValueCollection : List<DataValue> { }

    public struct NumericRange
    {
        /// <summary>
        /// This stub carries no begin or end bounds and cannot be parsed, so Empty is the only
        /// range it can express.
        /// </summary>
        public static readonly NumericRange Empty = new NumericRange();
    }

    public static class Attributes
    {
        public const uint NodeId = 1;
        public const uint NodeClass = 2;
        public const uint BrowseName = 3;
        public const uint DisplayName = 4;
        public const uint Value = 13;
        public const uint DataType = 14;
        public const uint ValueRank = 15;
        public const uint AccessLevel = 17;
        public const uint UserAccessLevel = 18;
    }

    [Flags]
    public enum NodeClass
    {
        Unspecified = 0, Object = 1, Variable = 2, Method = 4, ObjectType = 8, VariableType = 16, ReferenceType = 32, DataType = 64, View = 128
    }

    public enum BrowseDirection { Forward = 0, Inverse = 1, Both = 2 }

    public enum TimestampsToReturn { Source = 0, Server = 1, Both = 2, Neither = 3 }

    public enum MessageSecurityMode { Invalid = 0, None = 1, Sign = 2, SignAndEncrypt = 3 }

    public enum ApplicationType { Server = 0, Client = 1, ClientAndServer = 2 }

    [Flags]
    public enum DiagnosticsMasks { None = 0, All = 0x3FF }

    /// <summary>Numeric ids of the standard objects.</summary>
    public static class Objects
    {
        public const uint ObjectsFolder = 85;
    }

    public static class DataTypeIds
    {
        public static readonly NodeId Boolean = new NodeId(1u);
        public static readonly NodeId Byte = new NodeId(3u);
        public static readonly NodeId Int16 = new NodeId(4u);
        public static readonly NodeId UInt16 = new NodeId(5u);
        public static readonly NodeId Int32 = new NodeId(6u);
        public static readonly NodeId UInt32 = new NodeId(7u);
        public static readonly NodeId Float = new NodeId(10u);
        public static readonly NodeId String = new NodeId(12u);
        public static readonly NodeId Guid = new NodeId(14u);
    }

    public static class AccessLevels
    {
        public const byte None = 0;
        public const byte CurrentRead = 1;
        public const byte CurrentWrite = 2;
        public const byte CurrentReadOrWrite = 3;
    }

    public static class ValueRanks
    {
        public const int Any = -2;
        public const int Scalar = -1;
        public const int OneDimension = 1;
    }

    public static class TypeInfo
    {
        /// <summary>The value an output argument of the data type starts with (null for strings and unknown types).</summary>
        public static object GetDefaultValue(NodeId dataType)
        {
            // UInt16 and UInt32 fall through to null here even though DataTypeIds lists them,
            // whereas the stack returns a zero of the matching type for each built-in numeric
            // type.
            if (dataType == DataTypeIds.Boolean) return false;
            if (dataType == DataTypeIds.Byte) return (byte)0;
            if (dataType == DataTypeIds.Int16) return (short)0;
            if (dataType == DataTypeIds.Int32) return 0;
            if (dataType == DataTypeIds.Float) return 0f;
            if (dataType == DataTypeIds.Guid) return Uuid.Empty;
            return null;
        }
    }

    public static class Utils
    {
        public const string UriSchemeOpcTcp = "opc.tcp";

        public static Uri ParseUri(string uri)
        {
            Uri result;
            return Uri.TryCreate(uri, UriKind.Absolute, out result) ? result : null;
        }

        /// <summary>The folder made absolute against the program's folder; created when asked.</summary>
        public static string GetAbsoluteDirectoryPath(string dirPath, bool checkCurrentDirectory, bool throwOnError, bool createAlways)
        {
            // checkCurrentDirectory is ignored, and the folder is always taken relative to
            // AppContext.BaseDirectory; Path.Combine returns a rooted dirPath unchanged.
            string path = System.IO.Path.Combine(AppContext.BaseDirectory, dirPath);
            if (createAlways && !System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            if (!System.IO.Directory.Exists(path) && throwOnError)
            {
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "Directory does not exist: " + path);
            }
            return path;
        }
    }
}
