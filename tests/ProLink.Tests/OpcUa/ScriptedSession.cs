/*
 * Stands in for an OPC UA client session, so client-side code can be tested without a server. A
 * test builds a node tree with Add, fills Values, Statuses and Methods, then runs the code under
 * test. Browse answers from the tree, Read and Write answer from the dictionaries, and Call runs
 * the scripted function found by the method's name. Reads, Writes and Calls keep every request in
 * order. Call only recognises method ids that were created by Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;

namespace ProLink.Tests.OpcUa
{
    /// <summary>
    /// A client session that answers from a scripted server: browse from a node tree, reads from values by node,
    /// writes with status codes by node and method calls by method name. It records what it is asked.
    /// </summary>
    internal class ScriptedSession : Session
    {
        /// <summary>
        /// The children of each parent, in the order Add created them; Browse returns them in that
        /// order.
        /// </summary>
        private readonly Dictionary<NodeId, ReferenceDescriptionCollection> _Children = new Dictionary<NodeId, ReferenceDescriptionCollection>();
        /// <summary>
        /// The browse name of every node made by Add; Call uses it to turn a method id back into a
        /// name.
        /// </summary>
        private readonly Dictionary<NodeId, string> _Names = new Dictionary<NodeId, string>();

        public ScriptedSession() : base(null, null) { }

        /// <summary>
        /// The value Read returns for a node; a node missing from this dictionary reads as null.
        /// </summary>
        public Dictionary<NodeId, object> Values { get; } = new Dictionary<NodeId, object>();
        /// <summary>
        /// One status per node, used by both Read and Write; a node missing from this dictionary
        /// gets Good.
        /// </summary>
        public Dictionary<NodeId, uint> Statuses { get; } = new Dictionary<NodeId, uint>();
        /// <summary>
        /// Keyed by the method's browse name; each function receives the call's input values and
        /// returns its outputs.
        /// </summary>
        public Dictionary<string, Func<object[], object[]>> Methods { get; } = new Dictionary<string, Func<object[], object[]>>();
        /// <summary>
        /// Read and Write each add one array per call, in call order; Calls gets one entry per
        /// method request, including requests for unknown methods.
        /// </summary>
        public List<ReadValueId[]> Reads { get; } = new List<ReadValueId[]>();
        public List<WriteValue[]> Writes { get; } = new List<WriteValue[]>();
        public List<Tuple<string, NodeId, object[]>> Calls { get; } = new List<Tuple<string, NodeId, object[]>>();

        /// <summary>Adds a child node in namespace 2; its id is its path.</summary>
        public NodeId Add(NodeId parent, string name)
        {
            // Under a string parent the new id is the parent's path, then '/', then the name;
            // under any other parent it is the bare name. For example, "Devices" under a numeric
            // folder gives "Devices", and "Tag" under that gives "Devices/Tag". Adding the same
            // name twice lists the child twice but keeps one id.
            var id = new NodeId((parent.IdType == IdType.String ? parent.Identifier + "/" : "") + name, 2);
            if (!_Children.ContainsKey(parent)) _Children[parent] = new ReferenceDescriptionCollection();
            _Children[parent].Add(new ReferenceDescription { NodeId = id, BrowseName = new QualifiedName(name, 2) });
            _Names[id] = name;
            return id;
        }

        public override ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, uint requestedMaxReferencesPerNode,
            BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = new BrowseResultCollection();
            foreach (BrowseDescription node in nodesToBrowse)
            {
                ReferenceDescriptionCollection children;
                // An unknown node browses as empty rather than failing; the browse direction and
                // the reference filters are not looked at.
                results.Add(new BrowseResult { References = _Children.TryGetValue(node.NodeId, out children) ? children : new ReferenceDescriptionCollection() });
            }
            diagnosticInfos = new DiagnosticInfoCollection();
            return new ResponseHeader();
        }

        public override ResponseHeader Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn,
            ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // Copied to an array, so later changes to the caller's collection leave the record as
            // it was.
            Reads.Add(nodesToRead.ToArray());
            results = new DataValueCollection();
            results.AddRange(nodesToRead.Select(node => new DataValue
            {
                Value = Values.ContainsKey(node.NodeId) ? Values[node.NodeId] : null,
                StatusCode = Statuses.ContainsKey(node.NodeId) ? Statuses[node.NodeId] : StatusCodes.Good,
            }));
            diagnosticInfos = new DiagnosticInfoCollection();
            return new ResponseHeader();
        }

        public override ResponseHeader Write(RequestHeader requestHeader, WriteValueCollection nodesToWrite,
            out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            Writes.Add(nodesToWrite.ToArray());
            results = new StatusCodeCollection();
            // Write never changes Values, so a later Read still returns the scripted value.
            results.AddRange(nodesToWrite.Select(node => new StatusCode(Statuses.ContainsKey(node.NodeId) ? Statuses[node.NodeId] : StatusCodes.Good)));
            diagnosticInfos = new DiagnosticInfoCollection();
            return new ResponseHeader();
        }

        public override ResponseHeader Call(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall,
            out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = new CallMethodResultCollection();
            foreach (CallMethodRequest request in methodsToCall)
            {
                // A method id that Add did not make has no name; it fails with BadMethodInvalid
                // but is still recorded, with a null name.
                string name = request.MethodId != null && _Names.ContainsKey(request.MethodId) ? _Names[request.MethodId] : null;
                object[] inputs = request.InputArguments.Select(argument => argument.Value).ToArray();
                Calls.Add(Tuple.Create(name, request.ObjectId, inputs));

                var result = new CallMethodResult { StatusCode = name == null ? StatusCodes.BadMethodInvalid : StatusCodes.Good };
                // A known name with no scripted function still returns Good, with no outputs.
                if (name != null && Methods.ContainsKey(name))
                {
                    // Each object the function returns becomes one output argument.
                    result.OutputArguments.AddRange(Methods[name](inputs).Select(output => new Variant(output)));
                }
                results.Add(result);
            }
            diagnosticInfos = new DiagnosticInfoCollection();
            return new ResponseHeader();
        }
    }
}
