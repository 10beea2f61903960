namespace ProLink.OpcUa.Server
{
    /// <summary>
    /// A class that declares constants for all ObjectTypes in the model.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class ObjectTypeIds
    {
        public static readonly Opc.Ua.ExpandedNodeId OpcUaServerDeviceType = new Opc.Ua.ExpandedNodeId(1, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId NetworkType = new Opc.Ua.ExpandedNodeId(70, "http://tempuri.org/UA/NDDA/");
    }
}
