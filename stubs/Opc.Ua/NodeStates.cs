// Stand-in for the OPC UA .NET stack (no registry serves it): the server-side node classes and the system context.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Opc.Ua
{
    /// <summary>
    /// Imitates the server-side address-space nodes: node trees are built from the stub's own XML,
    /// copied child by child, read and written through a few attributes, and methods are called
    /// through a sub-class override.
    /// </summary>
    public interface IOperationContext
    {
        NodeId SessionId { get; }
    }

    public interface INodeIdFactory
    {
        NodeId New(ISystemContext context, NodeState node);
    }

    public interface ISystemContext
    {
        NodeId SessionId { get; }
        NamespaceTable NamespaceUris { get; }
    }

    public class SystemContext : ISystemContext
    {
        public SystemContext() { }
        public SystemContext(IOperationContext context) { SessionId = context == null ? null : context.SessionId; }

        public NodeId SessionId { get; set; }
        public NamespaceTable NamespaceUris { get; set; }
        public object SystemHandle { get; set; }
        public INodeIdFactory NodeIdFactory { get; set; }
    }

    public delegate bool NodeStateValidateHandler(ISystemContext context, NodeState node);

    [Flags]
    public enum NodeStateChangeMasks { None = 0, Children = 1, References = 2, NonValue = 4, Value = 8, Deleted = 16 }

    /// <summary>A node of a server's address space with its children.</summary>
    public abstract class NodeState
    {
        private readonly List<BaseInstanceState> m_children = new List<BaseInstanceState>();

        protected NodeState(NodeClass nodeClass) { NodeClass = nodeClass; }

        public NodeClass NodeClass { get; private set; }
        public NodeId NodeId { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public object Handle { get; set; }
        public NodeStateChangeMasks ChangeMasks { get; set; }
        public NodeStateValidateHandler OnValidate { get; set; }

        public void AddChild(BaseInstanceState child)
        {
            if (child.Parent == null) child.Parent = this;
            m_children.Add(child);
            ChangeMasks |= NodeStateChangeMasks.Children;
        }

        public void RemoveChild(BaseInstanceState child)
        {
            if (m_children.Remove(child)) ChangeMasks |= NodeStateChangeMasks.Children;
        }

        /// <summary>Puts the child in the place of the child with the same browse name.</summary>
        public void ReplaceChild(ISystemContext context, BaseInstanceState child)
        {
            child.Parent = this;
            int index = m_children.FindIndex(c => Equals(c.BrowseName, child.BrowseName));
            if (index >= 0)
            {
                m_children[index] = child;
            }
            else
            {
                FindChild(context, child.BrowseName, true, child);
            }
            ChangeMasks |= NodeStateChangeMasks.Children;
        }

        public virtual void GetChildren(ISystemContext context, IList<BaseInstanceState> children)
        {
            foreach (BaseInstanceState child in m_children) children.Add(child);
        }

        public BaseInstanceState FindChild(ISystemContext context, QualifiedName browseName)
        {
            return FindChild(context, browseName, false, null);
        }

        protected virtual BaseInstanceState FindChild(ISystemContext context, QualifiedName browseName, bool createOrReplace, BaseInstanceState replacement)
        {
            // Matches on the name alone, ignoring the namespace index that the stack's
            // QualifiedName comparison also checks.
            BaseInstanceState child = m_children.FirstOrDefault(c => c.BrowseName != null && browseName != null && c.BrowseName.Name == browseName.Name);
            if (child == null && createOrReplace && replacement != null)
            {
                AddChild(replacement);
                child = replacement;
            }
            return child;
        }

        /// <summary>Makes this node a copy of the source node, children included.</summary>
        public void Create(ISystemContext context, NodeState source)
        {
            Initialize(context, source);
        }

        /// <summary>Sets up the node with its defaults, then the id and names given.</summary>
        public void Create(ISystemContext context, NodeId nodeId, QualifiedName browseName, LocalizedText displayName, bool assignNodeIds)
        {
            // assignNodeIds is ignored, so no ids come from the context's NodeIdFactory as they do
            // in the stack.
            Initialize(context);
            if (!NodeId.IsNull(nodeId)) NodeId = nodeId;
            if (!QualifiedName.IsNull(browseName)) BrowseName = browseName;
            DisplayName = displayName ?? (BrowseName == null ? null : new LocalizedText(BrowseName.Name));
        }

        protected virtual void Initialize(ISystemContext context) { }

        /// <summary>The stand-in keeps no binary node encoding: the initialization string is not read.</summary>
        protected void Initialize(ISystemContext context, string initializationString) { }

        protected virtual void InitializeOptionalChildren(ISystemContext context) { }

        protected virtual void Initialize(ISystemContext context, NodeState source)
        {
            NodeId = source.NodeId;
            BrowseName = source.BrowseName;
            DisplayName = source.DisplayName;
            Handle = source.Handle;

            List<BaseInstanceState> sourceChildren = new List<BaseInstanceState>();
            source.GetChildren(context, sourceChildren);
            foreach (BaseInstanceState sourceChild in sourceChildren)
            {
                BaseInstanceState child = FindChild(context, sourceChild.BrowseName, true, null);
                if (child == null)
                {
                    child = (BaseInstanceState)Activator.CreateInstance(sourceChild.GetType(), this);
                    AddChild(child);
                }
                child.Initialize(context, sourceChild);
            }
        }

        /// <summary>
        /// Only these four attributes are read here; Description, WriteMask and the other
        /// attributes every stack node has give BadAttributeIdInvalid.
        /// </summary>
        public virtual ServiceResult ReadAttribute(ISystemContext context, uint attributeId, NumericRange indexRange, QualifiedName dataEncoding, DataValue value)
        {
            switch (attributeId)
            {
                case Attributes.NodeId: value.Value = NodeId; break;
                case Attributes.NodeClass: value.Value = NodeClass; break;
                case Attributes.BrowseName: value.Value = BrowseName; break;
                case Attributes.DisplayName: value.Value = DisplayName; break;
                default:
                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                    return new ServiceResult(StatusCodes.BadAttributeIdInvalid);
            }
            return ServiceResult.Good;
        }

        public virtual ServiceResult WriteAttribute(ISystemContext context, uint attributeId, NumericRange indexRange, DataValue value)
        {
            return new ServiceResult(attributeId <= Attributes.DisplayName ? StatusCodes.BadNotWritable : StatusCodes.BadAttributeIdInvalid);
        }
    }

    public abstract class BaseInstanceState : NodeState
    {
        protected BaseInstanceState(NodeClass nodeClass, NodeState parent) : base(nodeClass) { Parent = parent; }

        public NodeState Parent { get; internal set; }
        public NodeId TypeDefinitionId { get; set; }

        protected virtual NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) { return null; }

        protected override void Initialize(ISystemContext context, NodeState source)
        {
            base.Initialize(context, source);
            BaseInstanceState instance = source as BaseInstanceState;
            if (instance != null) TypeDefinitionId = instance.TypeDefinitionId;
        }
    }

    public class BaseObjectState : BaseInstanceState
    {
        public BaseObjectState(NodeState parent) : base(NodeClass.Object, parent) { }
        public byte EventNotifier { get; set; }
    }

    public class FolderState : BaseObjectState
    {
        public FolderState(NodeState parent) : base(parent) { }
    }

    public class BaseVariableState : BaseInstanceState
    {
        public BaseVariableState(NodeState parent) : base(NodeClass.Variable, parent) { }

        public object Value { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; } = ValueRanks.Scalar;
        public byte AccessLevel { get; set; } = AccessLevels.CurrentRead;
        public byte UserAccessLevel { get; set; } = AccessLevels.CurrentRead;

        protected override void Initialize(ISystemContext context, NodeState source)
        {
            base.Initialize(context, source);
            BaseVariableState variable = source as BaseVariableState;
            if (variable != null)
            {
                Value = variable.Value; DataType = variable.DataType; ValueRank = variable.ValueRank;
                AccessLevel = variable.AccessLevel; UserAccessLevel = variable.UserAccessLevel;
            }
        }

        public override ServiceResult ReadAttribute(ISystemContext context, uint attributeId, NumericRange indexRange, QualifiedName dataEncoding, DataValue value)
        {
            switch (attributeId)
            {
                // Value is read whatever AccessLevel says and indexRange is ignored, where the
                // stack returns BadNotReadable without CurrentRead and reads only the selected
                // range.
                case Attributes.Value: value.Value = Value; return ServiceResult.Good;
                case Attributes.DataType: value.Value = DataType; return ServiceResult.Good;
                case Attributes.ValueRank: value.Value = ValueRank; return ServiceResult.Good;
                case Attributes.AccessLevel: value.Value = AccessLevel; return ServiceResult.Good;
                case Attributes.UserAccessLevel: value.Value = UserAccessLevel; return ServiceResult.Good;
            }
            return base.ReadAttribute(context, attributeId, indexRange, dataEncoding, value);
        }

        public override ServiceResult WriteAttribute(ISystemContext context, uint attributeId, NumericRange indexRange, DataValue value)
        {
            if (attributeId != Attributes.Value) return base.WriteAttribute(context, attributeId, indexRange, value);
            if ((AccessLevel & AccessLevels.CurrentWrite) == 0) return new ServiceResult(StatusCodes.BadNotWritable);
            // Stored without the type check against DataType, which in the stack gives
            // BadTypeMismatch, and with indexRange ignored.
            Value = value.Value;
            return ServiceResult.Good;
        }
    }

    public class BaseDataVariableState : BaseVariableState
    {
        public BaseDataVariableState(NodeState parent) : base(parent) { }
    }

    public class PropertyState : BaseVariableState
    {
        public PropertyState(NodeState parent) : base(parent) { }
    }

    public class PropertyState<T> : PropertyState
    {
        public PropertyState(NodeState parent) : base(parent) { }

        public new T Value
        {
            get { return base.Value is T value ? value : default(T); }
            set { base.Value = value; }
        }
    }

    /// <summary>A method node; its argument properties say what it takes and gives back.</summary>
    public class MethodState : BaseInstanceState
    {
        public MethodState(NodeState parent) : base(NodeClass.Method, parent) { }

        public static NodeState Construct(NodeState parent) { return new MethodState(parent); }

        public PropertyState<Argument[]> InputArguments { get; set; }
        public PropertyState<Argument[]> OutputArguments { get; set; }

        public override void GetChildren(ISystemContext context, IList<BaseInstanceState> children)
        {
            if (InputArguments != null) children.Add(InputArguments);
            if (OutputArguments != null) children.Add(OutputArguments);
            base.GetChildren(context, children);
        }

        protected override BaseInstanceState FindChild(ISystemContext context, QualifiedName browseName, bool createOrReplace, BaseInstanceState replacement)
        {
            switch (browseName == null ? null : browseName.Name)
            {
                case "InputArguments":
                    if (createOrReplace && InputArguments == null) InputArguments = replacement as PropertyState<Argument[]> ?? new PropertyState<Argument[]>(this);
                    return InputArguments;
                case "OutputArguments":
                    if (createOrReplace && OutputArguments == null) OutputArguments = replacement as PropertyState<Argument[]> ?? new PropertyState<Argument[]>(this);
                    return OutputArguments;
            }
            return base.FindChild(context, browseName, createOrReplace, replacement);
        }

        /// <summary>
        /// Calls the method: checks the input count against InputArguments, starts each output with the default
        /// of its data type, and hands both lists to the method's own Call.
        /// </summary>
        public virtual ServiceResult Call(ISystemContext context, NodeId objectId, IList<Variant> inputArguments, IList<ServiceResult> argumentErrors, IList<Variant> outputArguments)
        {
            Argument[] inputDefinitions = InputArguments == null ? null : InputArguments.Value;
            // Only too few inputs are refused; extra ones pass through, where the stack returns
            // BadTooManyArguments, and argumentErrors is never filled because no argument's type
            // is checked.
            if (inputDefinitions != null && inputArguments.Count < inputDefinitions.Length)
            {
                return new ServiceResult(StatusCodes.BadArgumentsMissing);
            }

            List<object> inputs = inputArguments.Select(argument => argument.Value).ToList();
            Argument[] outputDefinitions = (OutputArguments == null ? null : OutputArguments.Value) ?? new Argument[0];
            List<object> outputs = outputDefinitions.Select(argument => TypeInfo.GetDefaultValue(argument.DataType)).ToList();

            ServiceResult result = Call(context, objectId, inputs, outputs);

            foreach (object output in outputs) outputArguments.Add(new Variant(output));
            return result;
        }

        protected virtual ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            // The stub has no OnCallMethod handler as the stack has, so only a sub-class override
            // of this method answers a call.
            return new ServiceResult(StatusCodes.BadNotImplemented);
        }
    }

    public class NodeIdDictionary<T> : Dictionary<NodeId, T> { }

    /// <summary>
    /// Predefined nodes. The stand-in reads its own plain XML form (see LoadFromXml), not the stack's
    /// generated node files.
    /// </summary>
    public class NodeStateCollection : List<NodeState>
    {
        /// <summary>
        /// Reads &lt;Object&gt;, &lt;Folder&gt;, &lt;Variable&gt; and &lt;Method&gt; elements (nested as the node tree) with the
        /// attributes NodeId ("nsu=URI;i=140", "ns=1;s=Name" or "i=85"), BrowseName and TypeDefinition; a method holds
        /// &lt;InputArguments NodeId=".."&gt; / &lt;OutputArguments NodeId=".."&gt; with &lt;Argument Name="" DataType="Int32"/&gt;.
        /// Browse names take the namespace of the node id.
        /// </summary>
        public void LoadFromXml(ISystemContext context, Stream istrm, bool updateTables)
        {
            XElement root = XElement.Load(istrm);
            foreach (XElement element in root.Elements())
            {
                Add(ReadNode(context, element, null));
            }
        }

        private static NodeState ReadNode(ISystemContext context, XElement element, NodeState parent)
        {
            BaseInstanceState node;
            switch (element.Name.LocalName)
            {
                case "Object": node = new BaseObjectState(parent); break;
                case "Folder": node = new FolderState(parent); break;
                case "Variable": node = new BaseDataVariableState(parent); break;
                case "Method": node = new MethodState(parent); break;
                default: throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Unknown node element " + element.Name);
            }

            node.NodeId = ReadNodeId(context, (string)element.Attribute("NodeId"));
            node.BrowseName = new QualifiedName((string)element.Attribute("BrowseName"), node.NodeId.NamespaceIndex);
            node.DisplayName = new LocalizedText(node.BrowseName.Name);
            if (element.Attribute("TypeDefinition") != null)
            {
                node.TypeDefinitionId = ReadNodeId(context, (string)element.Attribute("TypeDefinition"));
            }

            MethodState method = node as MethodState;
            foreach (XElement childElement in element.Elements())
            {
                string name = childElement.Name.LocalName;
                if (method != null && (name == "InputArguments" || name == "OutputArguments"))
                {
                    PropertyState<Argument[]> arguments = new PropertyState<Argument[]>(method);
                    arguments.NodeId = ReadNodeId(context, (string)childElement.Attribute("NodeId"));
                    arguments.BrowseName = new QualifiedName(name);
                    arguments.DisplayName = new LocalizedText(name);
                    arguments.DataType = new NodeId(296u);
                    arguments.ValueRank = ValueRanks.OneDimension;
                    arguments.Value = childElement.Elements("Argument").Select(a => new Argument(
                        (string)a.Attribute("Name"), ReadDataType((string)a.Attribute("DataType")))).ToArray();
                    if (name == "InputArguments") method.InputArguments = arguments; else method.OutputArguments = arguments;
                    continue;
                }
                node.AddChild((BaseInstanceState)ReadNode(context, childElement, node));
            }
            return node;
        }

        private static NodeId ReadNodeId(ISystemContext context, string text)
        {
            return ExpandedNodeId.ToNodeId(ExpandedNodeId.Parse(text), context.NamespaceUris);
        }

        private static NodeId ReadDataType(string name)
        {
            System.Reflection.FieldInfo field = typeof(DataTypeIds).GetField(name);
            if (field == null) throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Unknown data type " + name);
            return (NodeId)field.GetValue(null);
        }
    }
}
