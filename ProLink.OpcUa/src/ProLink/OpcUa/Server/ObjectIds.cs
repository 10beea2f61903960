namespace ProLink.OpcUa.Server
{
    /// <summary>
    /// A class that declares constants for all Objects in the model.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class ObjectIds
    {
        public static readonly Opc.Ua.ExpandedNodeId NetworkType_Devices = new Opc.Ua.ExpandedNodeId(138, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType = new Opc.Ua.ExpandedNodeId(139, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network = new Opc.Ua.ExpandedNodeId(140, "http://tempuri.org/UA/NDDA/");
        public static readonly Opc.Ua.ExpandedNodeId SystemFolderType_Network_Devices = new Opc.Ua.ExpandedNodeId(208, "http://tempuri.org/UA/NDDA/");
    }
}
