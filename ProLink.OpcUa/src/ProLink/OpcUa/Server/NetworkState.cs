namespace ProLink.OpcUa.Server
{
    #pragma warning disable 1591

    using System;
    using System.Collections.Generic;
    using Opc.Ua;
    #region NetworkState Class
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class NetworkState : BaseObjectState  
    {           
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////JGCAAAEAAAABABMAAABOZXR3b3JrVHlwZUluc3RhbmNlAQFGAAMAAAAAMAAAAERldmljZSBjb25uZWN0aW9uIHVzZWQgdG8gY29ubmVjdCB0byB0aGUgZGV2aWNlLgEBRgD/////GQAAAARhggoEAAAAAQARAAAASW5pdGlhbGl6ZUNvbm5lY3QBAUcAAC8BAUcARwAAAAEB/////wIAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQFIAAAuAERIAAAAlgEAAAABACoBAXMAAAAUAAAAY29ubmVjdGlvblBhcmFtZXRlcnMADP////8AAAAAAwAAAABIAAAASW5pdGlhbGl6ZSBjb25uZWN0aW9uIHRvIGEgZGV2aWNlIGFuZCBjYWxjdWxhdGUgdGhlIHRpbWUgZm9yIGNvbm5lY3Rpb24uAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8AAABPdXRwdXRBcmd1bWVudHMBAUkAAC4AREkAAACWAQAAAAEAKgEBHwAAAAwAAABjb25uZWN0aW9uSWQADv////8AAAAAAQAAAAABACgBAQAAAAEB/////wAAAAAEYYIKBAAAAAEADQAAAENvbm5lY3REZXZpY2UBAUoAAC8BAUoASgAAAAEB/////wEAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQFLAAAuAERLAAAAlgEAAAABACoBAR8AAAAMAAAAY29ubmVjdGlvbklkAA7/////AAAAAAEAAAAAAQAoAQEAAAABAf////8AAAAABGGCCgQAAAABAA4AAABTdG9wQ29ubmVjdGlvbgEBTQAALwEBTQBNAAAAAQH/////AQAAABVgqQoCAAAAAAAOAAAASW5wdXRBcmd1bWVudHMBAU4AAC4ARE4AAACWAQAAAAEAKgEBUgAAAAwAAABjb25uZWN0aW9uSUQADv////8AAAAAAwAAAAAvAAAASG93IGZyZXF1ZW50bHkgdG8gc2NhbiB2YWx1ZXMgd2hlbiBjYWxpYnJhdGluZy4BACgBAQAAAAEB/////wAAAAAEYYIKBAAAAAEAFAAAAEdldENvbm5lY3RlZERldmljZUlkAQFPAAAvAQFPAE8AAAABAf////8CAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEBUAAALgBEUAAAAJYBAAAAAQAqAQFSAAAADAAAAGNvbm5lY3Rpb25JZAAO/////wAAAAADAAAAAC8AAABIb3cgZnJlcXVlbnRseSB0byBzY2FuIHZhbHVlcyB3aGVuIGNhbGlicmF0aW5nLgEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQFRAAAuAERRAAAAlgEAAAABACoBARsAAAAIAAAAZGV2aWNlSWQADP////8AAAAAAQAAAAABACgBAQAAAAEB/////wAAAAAEYYIKBAAAAAEAHAAAAEdldENvbm5lY3RlZERldmljZUlkZW50aWZpZXIBAVIAAC8BAVIAUgAAAAEB/////wIAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQFTAAAuAERTAAAAlgEAAAABACoBAVIAAAAMAAAAY29ubmVjdGlvbklkAA7/////AAAAAAMAAAAALwAAAEhvdyBmcmVxdWVudGx5IHRvIHNjYW4gdmFsdWVzIHdoZW4gY2FsaWJyYXRpbmcuAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8AAABPdXRwdXRBcmd1bWVudHMBAVQAAC4ARFQAAACWAQAAAAEAKgEBIwAAABAAAABkZXZpY2VJZGVudGlmaWVyAAz/////AAAAAAEAAAAAAQAoAQEAAAABAf////8AAAAABGGCCgQAAAABABYAAABJc0Nvbm5lY3Rpb25JblByb2dyZXNzAQFVAAAvAQFVAFUAAAABAf////8CAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEBVgAALgBEVgAAAJYBAAAAAQAqAQFSAAAADAAAAGNvbm5lY3Rpb25JZAAO/////wAAAAADAAAAAC8AAABIb3cgZnJlcXVlbnRseSB0byBzY2FuIHZhbHVlcyB3aGVuIGNhbGlicmF0aW5nLgEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQFXAAAuAERXAAAAlgEAAAABACoBASEAAAAOAAAAcHJvZ3Jlc3NTdGF0dXMAAf////8AAAAAAQAAAAABACgBAQAAAAEB/////wAAAAAEYYIKBAAAAAEAEQAAAElzRGV2aWNlQ29ubmVjdGVkAQFYAAAvAQFYAFgAAAABAf////8CAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEBWQAALgBEWQAAAJYBAAAAAQAqAQFSAAAADAAAAGNvbm5lY3Rpb25JZAAO/////wAAAAADAAAAAC8AAABIb3cgZnJlcXVlbnRseSB0byBzY2FuIHZhbHVlcyB3aGVuIGNhbGlicmF0aW5nLgEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQFaAAAuAERaAAAAlgEAAAABACoBASMAAAAQAAAAY29ubmVjdGlvblN0YXR1cwAB/////wAAAAABAAAAAAEAKAEBAAAAAQH/////AAAAAARhggoEAAAAAQAMAAAAR2V0RXJyb3JMaXN0AQFbAAAvAQFbAFsAAAABAf////8CAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEBXAAALgBEXAAAAJYBAAAAAQAqAQFSAAAADAAAAGNvbm5lY3Rpb25JZAAO/////wAAAAADAAAAAC8AAABIb3cgZnJlcXVlbnRseSB0byBzY2FuIHZhbHVlcyB3aGVuIGNhbGlicmF0aW5nLgEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQFdAAAuAERdAAAAlgEAAAABACoBAR4AAAALAAAAZXJyb3JTdHJpbmcADP////8AAAAAAQAAAAABACgBAQAAAAEB/////wAAAAAEYYIKBAAAAAEADgAAAENsZWFyRXJyb3JMaXN0AQFeAAAvAQFeAF4AAAABAf////8BAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEBXwAALgBEXwAAAJYBAAAAAQAqAQFSAAAADAAAAGNvbm5lY3Rpb25JZAAO/////wAAAAADAAAAAC8AAABIb3cgZnJlcXVlbnRseSB0byBzY2FuIHZhbHVlcyB3aGVuIGNhbGlicmF0aW5nLgEAKAEBAAAAAQH/////AAAAAARhggoEAAAAAQAaAAAAR2V0RXN0aW1hdGVkQ29ubmVjdGlvblRpbWUBAWAAAC8BAWAAYAAAAAEB/////wIAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQFhAAAuAERhAAAAlgEAAAABACoBAVIAAAAMAAAAY29ubmVjdGlvbklkAA7/////AAAAAAMAAAAALwAAAEhvdyBmcmVxdWVudGx5IHRvIHNjYW4gdmFsdWVzIHdoZW4gY2FsaWJyYXRpbmcuAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8AAABPdXRwdXRBcmd1bWVudHMBAWIAAC4ARGIAAACWAQAAAAEAKgEBIAAAAA0AAABlc3RpbWF0ZWRUaW1lAAb/////AAAAAAEAAAAAAQAoAQEAAAABAf////8AAAAABGGCCgQAAAABABcAAABHZXRDb25uZWN0aW9uUHJvcGVydGllcwEBYwAALwEBYwBjAAAAAQH/////AgAAABVgqQoCAAAAAAAOAAAASW5wdXRBcmd1bWVudHMBAWQAAC4ARGQAAACWAQAAAAEAKgEBPQAAAAwAAABjb25uZWN0aW9uSWQADv////8AAAAAAwAAAAAaAAAAR2V0IGNvbm5lY3Rpb24gcHJvcGVydGllcy4BACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1dEFyZ3VtZW50cwEBZQAALgBEZQAAAJYBAAAAAQAqAQEnAAAAFAAAAGNvbm5lY3Rpb25Qcm9wZXJ0aWVzAAz/////AAAAAAEAAAAAAQAoAQEAAAABAf////8AAAAABGGCCgQAAAABAAoAAABEaXNjb25uZWN0AQFmAAAvAQFmAGYAAAABAf////8CAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEBZwAALgBEZwAAAJYBAAAAAQAqAQFOAAAACAAAAGRldmljZUlEAAz/////AAAAAAMAAAAALwAAAEhvdyBmcmVxdWVudGx5IHRvIHNjYW4gdmFsdWVzIHdoZW4gY2FsaWJyYXRpbmcuAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8AAABPdXRwdXRBcmd1bWVudHMBAWgAAC4ARGgAAACWAQAAAAEAKgEBHgAAAAsAAABSZXN1bHRWYWx1ZQAM/////wAAAAABAAAAAAEAKAEBAAAAAQH/////AAAAAARhggoEAAAAAQAKAAAAUG9sbERldmljZQEBaQAALwEBaQBpAAAAAQH/////AgAAABVgqQoCAAAAAAAOAAAASW5wdXRBcmd1bWVudHMBAWoAAC4ARGoAAACWAQAAAAEAKgEBJAAAAAYAAABwb2xsSWQADv////8AAAAAAwAAAAAHAAAAcG9sbCBpZAEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQFrAAAuAERrAAAAlgIAAAABACoBAR0AAAAKAAAAU3RhdHVzQ29kZQAG/////wAAAAABAAAAAAEAKgEBIQAAAA4AAABEaWFnbm9zdGljSW5mbwAM/////wAAAAABAAAAAAEAKAEBAAAAAQH/////AAAAAARhggoEAAAAAQAOAAAASW5pdGlhbGl6ZVBvbGwBAWwAAC8BAWwAbAAAAAEB/////wIAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQFtAAAuAERtAAAAlgEAAAABACoBAVsAAAAUAAAAY29ubmVjdGlvblBhcmFtZXRlcnMADP////8AAAAAAwAAAAAwAAAASW5pdGlhbGl6ZSBQb2xsIGFuZCBjYWxjdWxhdGUgdGhlIHRpbWUgZm9yIHBvbGwuAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8AAABPdXRwdXRBcmd1bWVudHMBAW4AAC4ARG4AAACWAQAAAAEAKgEBGQAAAAYAAABwb2xsSWQADv////8AAAAAAQAAAAABACgBAQAAAAEB/////wAAAAAEYYIKBAAAAAEAFAAAAEdldEN1cnJlbnRQb2xsRGV2aWNlAQFvAAAvAQFvAG8AAAABAf////8CAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEBcAAALgBEcAAAAJYBAAAAAQAqAQEkAAAABgAAAHBvbGxJZAAO/////wAAAAADAAAAAAcAAABwb2xsIGlkAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8AAABPdXRwdXRBcmd1bWVudHMBAXEAAC4ARHEAAACWAQAAAAEAKgEBHQAAAAoAAABkZXZpY2VJbmZvAAz/////AAAAAAEAAAAAAQAoAQEAAAABAf////8AAAAABGGCCgQAAAABAAgAAABTdG9wUG9sbAEBcgAALwEBcgByAAAAAQH/////AgAAABVgqQoCAAAAAAAOAAAASW5wdXRBcmd1bWVudHMBAXMAAC4ARHMAAACWAQAAAAEAKgEBTAAAAAYAAABwb2xsSUQADv////8AAAAAAwAAAAAvAAAASG93IGZyZXF1ZW50bHkgdG8gc2NhbiB2YWx1ZXMgd2hlbiBjYWxpYnJhdGluZy4BACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1dEFyZ3VtZW50cwEBdAAALgBEdAAAAJYBAAAAAQAqAQEeAAAACwAAAFJlc3VsdFZhbHVlAAz/////AAAAAAEAAAAAAQAoAQEAAAABAf////8AAAAABGGCCgQAAAABAA0AAABHZXRQb2xsU3RhdHVzAQF1AAAvAQF1AHUAAAABAf////8CAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEBdgAALgBEdgAAAJYBAAAAAQAqAQFMAAAABgAAAHBvbGxJRAAO/////wAAAAADAAAAAC8AAABIb3cgZnJlcXVlbnRseSB0byBzY2FuIHZhbHVlcyB3aGVuIGNhbGlicmF0aW5nLgEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQF3AAAuAER3AAAAlgIAAAABACoBAR4AAAALAAAAUmVzdWx0VmFsdWUADP////8AAAAAAQAAAAABACoBASMAAAAQAAAARXJyb3JJbmZvcm1hdGlvbgAM/////wAAAAABAAAAAAEAKAEBAAAAAQH/////AAAAAARhggoEAAAAAQAQAAAASXNQb2xsSW5Qcm9ncmVzcwEBeAAALwEBeAB4AAAAAQH/////AgAAABVgqQoCAAAAAAAOAAAASW5wdXRBcmd1bWVudHMBAXkAAC4ARHkAAACWAQAAAAEAKgEBTAAAAAYAAABwb2xsSUQADv////8AAAAAAwAAAAAvAAAASG93IGZyZXF1ZW50bHkgdG8gc2NhbiB2YWx1ZXMgd2hlbiBjYWxpYnJhdGluZy4BACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1dEFyZ3VtZW50cwEBegAALgBEegAAAJYBAAAAAQAqAQEeAAAACwAAAFJlc3VsdFZhbHVlAAH/////AAAAAAEAAAAAAQAoAQEAAAABAf////8AAAAABGGCCgQAAAABABQAAABHZXRQb2xsRXN0aW1hdGVkVGltZQEBewAALwEBewB7AAAAAQH/////AgAAABVgqQoCAAAAAAAOAAAASW5wdXRBcmd1bWVudHMBAXwAAC4ARHwAAACWAQAAAAEAKgEBTAAAAAYAAABwb2xsSUQADv////8AAAAAAwAAAAAvAAAASG93IGZyZXF1ZW50bHkgdG8gc2NhbiB2YWx1ZXMgd2hlbiBjYWxpYnJhdGluZy4BACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1dEFyZ3VtZW50cwEBfQAALgBEfQAAAJYBAAAAAQAqAQEgAAAADQAAAGVzdGltYXRlZFRpbWUABv////8AAAAAAQAAAAABACgBAQAAAAEB/////wAAAAAEYYIKBAAAAAEAEAAAAEdldFBvbGxFcnJvckxpc3QBAX4AAC8BAX4AfgAAAAEB/////wIAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQF/AAAuAER/AAAAlgEAAAABACoBAUwAAAAGAAAAcG9sbElEAA7/////AAAAAAMAAAAALwAAAEhvdyBmcmVxdWVudGx5IHRvIHNjYW4gdmFsdWVzIHdoZW4gY2FsaWJyYXRpbmcuAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8AAABPdXRwdXRBcmd1bWVudHMBAYAAAC4ARIAAAACWAQAAAAEAKgEBHgAAAAsAAABlcnJvclN0cmluZwAM/////wAAAAABAAAAAAEAKAEBAAAAAQH/////AAAAAARhggoEAAAAAQANAAAAR2V0UG9sbFJlc3VsdAEBgQAALwEBgQCBAAAAAQH/////AgAAABVgqQoCAAAAAAAOAAAASW5wdXRBcmd1bWVudHMBAYIAAC4ARIIAAACWAQAAAAEAKgEBTAAAAAYAAABwb2xsSUQADv////8AAAAAAwAAAAAvAAAASG93IGZyZXF1ZW50bHkgdG8gc2NhbiB2YWx1ZXMgd2hlbiBjYWxpYnJhdGluZy4BACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1dEFyZ3VtZW50cwEBgwAALgBEgwAAAJYDAAAAAQAqAQEdAAAACgAAAFN0YXR1c0NvZGUABv////8AAAAAAQAAAAABACoBAR0AAAAKAAAAUG9sbE91dHB1dAAM/////wAAAAABAAAAAAEAKgEBIQAAAA4AAABEaWFnbm9zdGljSW5mbwAM/////wAAAAABAAAAAAEAKAEBAAAAAQH/////AAAAAARhggoEAAAAAQASAAAAQ2xlYXJQb2xsRXJyb3JMaXN0AQGEAAAvAQGEAIQAAAABAf////8CAAAAFWCpCgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEBhQAALgBEhQAAAJYBAAAAAQAqAQFMAAAABgAAAHBvbGxJZAAO/////wAAAAADAAAAAC8AAABIb3cgZnJlcXVlbnRseSB0byBzY2FuIHZhbHVlcyB3aGVuIGNhbGlicmF0aW5nLgEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQGGAAAuAESGAAAAlgEAAAABACoBAR4AAAALAAAAZXJyb3JTdHJpbmcADP////8AAAAAAQAAAAABACgBAQAAAAEB/////wAAAAAEYYIKBAAAAAEAHAAAAEdldERldmljZUNvbW11bmljYXRpb25TdGF0dXMBAdEAAC8BAdEA0QAAAAEB/////wIAAAAVYKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQHSAAAuAETSAAAAlgEAAAABACoBASgAAAAIAAAAZGV2aWNlSUQADP////8AAAAAAwAAAAAJAAAARGV2aWNlIElEAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8AAABPdXRwdXRBcmd1bWVudHMBAdMAAC4ARNMAAACWAQAAAAEAKgEBOAAAAAYAAABzdGF0dXMABv////8AAAAAAwAAAAAbAAAARGV2aWNlIGNvbW11bmljYXRpb24gc3RhdHVzAQAoAQEAAAABAf////8AAAAABGGCCgQAAAABABQAAABHZXRTZXJpYWxQb3J0c1N0YXR1cwEBhwAALwEBhwCHAAAAAQH/////AQAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJndW1lbnRzAQGIAAAuAESIAAAAlgEAAAABACoBAR0AAAAKAAAAUG9ydFN0YXR1cwAM/////wAAAAABAAAAAAEAKAEBAAAAAQH/////AAAAAARggAoBAAAAAQAHAAAARGV2aWNlcwEBigAALwA9igAAAP////8AAAAA";
        #region Private Fields
        private InitializeConnectMethodState m_initializeConnectMethod = null;
        private ConnectDeviceMethodState m_connectDeviceMethod = null;
        private StopDeviceConnectionMethodState m_stopConnectionMethod = null;
        private GetConnectedDeviceIdMethodState m_getConnectedDeviceIdMethod = null;
        private GetConnectedDeviceIdentifierMethodState m_getConnectedDeviceIdentifierMethod = null;
        private IsInProgressMethodState m_isConnectionInProgressMethod = null;
        private IsConnectedMethodState m_isDeviceConnectedMethod = null;
        private GetErrorListMethodState m_getErrorListMethod = null;
        private ClearErrorListMethodState m_clearErrorListMethod = null;
        private GetEstimatedTimeMethodState m_getEstimatedConnectionTimeMethod = null;
        private GetConnectionPropertiesMethodState m_getConnectionPropertiesMethod = null;
        private DisconnectMethodState m_disconnectMethod = null;
        private StartPollMethodState m_pollDeviceMethod = null;
        private InitializePollMethodState m_initializePollMethod = null;
        private GetCurrentPollDeviceMethodState m_getCurrentPollDeviceMethod = null;
        private StopPollMethodState m_stopPollMethod = null;
        private PollStatusMethodState m_getPollStatusMethod = null;
        private IsPollInProgressMethodState m_isPollInProgressMethod = null;
        private GetPollEstimatedTimeMethodState m_getPollEstimatedTimeMethod = null;
        private GetPollErrorListMethodState m_getPollErrorListMethod = null;
        private PollResultMethodState m_getPollResultMethod = null;
        private ClearPollErrorListMethodState m_clearPollErrorListMethod = null;
        private GetDeviceCommunicationStatusMethodState m_getDeviceCommunicationStatusMethod = null;
        private GetPortStatusMethodState m_getSerialPortsStatusMethod = null;
        private FolderState m_devices = null;
        #endregion
    
        #region Constructors
        /// <remarks />
        public NetworkState(NodeState parent) : base(parent)
        {
        }
    
        /// <remarks />
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris)
        {
            return Opc.Ua.NodeId.Create(70u, "http://tempuri.org/UA/NDDA/", namespaceUris);
        }
    
        /// <remarks />
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
    
        /// <remarks />
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        #endregion
        
        #region Public Properties
        /// <remarks />
        public InitializeConnectMethodState InitializeConnect
        {
            get
            {
                return m_initializeConnectMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_initializeConnectMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_initializeConnectMethod = value;
            }
        }
    
        /// <remarks />
        public ConnectDeviceMethodState ConnectDevice
        {
            get
            {
                return m_connectDeviceMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_connectDeviceMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_connectDeviceMethod = value;
            }
        }
    
        /// <remarks />
        public StopDeviceConnectionMethodState StopConnection
        {
            get
            {
                return m_stopConnectionMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_stopConnectionMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_stopConnectionMethod = value;
            }
        }
    
        /// <remarks />
        public GetConnectedDeviceIdMethodState GetConnectedDeviceId
        {
            get
            {
                return m_getConnectedDeviceIdMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getConnectedDeviceIdMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getConnectedDeviceIdMethod = value;
            }
        }
    
        /// <remarks />
        public GetConnectedDeviceIdentifierMethodState GetConnectedDeviceIdentifier
        {
            get
            {
                return m_getConnectedDeviceIdentifierMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getConnectedDeviceIdentifierMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getConnectedDeviceIdentifierMethod = value;
            }
        }
    
        /// <remarks />
        public IsInProgressMethodState IsConnectionInProgress
        {
            get
            {
                return m_isConnectionInProgressMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_isConnectionInProgressMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_isConnectionInProgressMethod = value;
            }
        }
    
        /// <remarks />
        public IsConnectedMethodState IsDeviceConnected
        {
            get
            {
                return m_isDeviceConnectedMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_isDeviceConnectedMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_isDeviceConnectedMethod = value;
            }
        }
    
        /// <remarks />
        public GetErrorListMethodState GetErrorList
        {
            get
            {
                return m_getErrorListMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getErrorListMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getErrorListMethod = value;
            }
        }
    
        /// <remarks />
        public ClearErrorListMethodState ClearErrorList
        {
            get
            {
                return m_clearErrorListMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_clearErrorListMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_clearErrorListMethod = value;
            }
        }
    
        /// <remarks />
        public GetEstimatedTimeMethodState GetEstimatedConnectionTime
        {
            get
            {
                return m_getEstimatedConnectionTimeMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getEstimatedConnectionTimeMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getEstimatedConnectionTimeMethod = value;
            }
        }
    
        /// <remarks />
        public GetConnectionPropertiesMethodState GetConnectionProperties
        {
            get
            {
                return m_getConnectionPropertiesMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getConnectionPropertiesMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getConnectionPropertiesMethod = value;
            }
        }
    
        /// <remarks />
        public DisconnectMethodState Disconnect
        {
            get
            {
                return m_disconnectMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_disconnectMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_disconnectMethod = value;
            }
        }
    
        /// <remarks />
        public StartPollMethodState PollDevice
        {
            get
            {
                return m_pollDeviceMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_pollDeviceMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_pollDeviceMethod = value;
            }
        }
    
        /// <remarks />
        public InitializePollMethodState InitializePoll
        {
            get
            {
                return m_initializePollMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_initializePollMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_initializePollMethod = value;
            }
        }
    
        /// <remarks />
        public GetCurrentPollDeviceMethodState GetCurrentPollDevice
        {
            get
            {
                return m_getCurrentPollDeviceMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getCurrentPollDeviceMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getCurrentPollDeviceMethod = value;
            }
        }
    
        /// <remarks />
        public StopPollMethodState StopPoll
        {
            get
            {
                return m_stopPollMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_stopPollMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_stopPollMethod = value;
            }
        }
    
        /// <remarks />
        public PollStatusMethodState GetPollStatus
        {
            get
            {
                return m_getPollStatusMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getPollStatusMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getPollStatusMethod = value;
            }
        }
    
        /// <remarks />
        public IsPollInProgressMethodState IsPollInProgress
        {
            get
            {
                return m_isPollInProgressMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_isPollInProgressMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_isPollInProgressMethod = value;
            }
        }
    
        /// <remarks />
        public GetPollEstimatedTimeMethodState GetPollEstimatedTime
        {
            get
            {
                return m_getPollEstimatedTimeMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getPollEstimatedTimeMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getPollEstimatedTimeMethod = value;
            }
        }
    
        /// <remarks />
        public GetPollErrorListMethodState GetPollErrorList
        {
            get
            {
                return m_getPollErrorListMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getPollErrorListMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getPollErrorListMethod = value;
            }
        }
    
        /// <remarks />
        public PollResultMethodState GetPollResult
        {
            get
            {
                return m_getPollResultMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getPollResultMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getPollResultMethod = value;
            }
        }
    
        /// <remarks />
        public ClearPollErrorListMethodState ClearPollErrorList
        {
            get
            {
                return m_clearPollErrorListMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_clearPollErrorListMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_clearPollErrorListMethod = value;
            }
        }
    
        /// <remarks />
        public GetDeviceCommunicationStatusMethodState GetDeviceCommunicationStatus
        {
            get
            {
                return m_getDeviceCommunicationStatusMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getDeviceCommunicationStatusMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getDeviceCommunicationStatusMethod = value;
            }
        }
    
        /// <remarks />
        public GetPortStatusMethodState GetSerialPortsStatus
        {
            get
            {
                return m_getSerialPortsStatusMethod;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_getSerialPortsStatusMethod, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_getSerialPortsStatusMethod = value;
            }
        }
    
        /// <remarks />
        public FolderState Devices
        {
            get
            {
                return m_devices;
            }
        
            set
            {
                if (!Object.ReferenceEquals(m_devices, value))
                {
                    ChangeMasks |= NodeStateChangeMasks.Children;
                }
    
                m_devices = value;
            }
        }
        #endregion
        
        #region Overridden Methods
        /// <remarks />
        public override void GetChildren(
            ISystemContext context,
            IList<BaseInstanceState> children)
        {
            if (m_initializeConnectMethod != null)
            {
                children.Add(m_initializeConnectMethod);
            }
    
            if (m_connectDeviceMethod != null)
            {
                children.Add(m_connectDeviceMethod);
            }
    
            if (m_stopConnectionMethod != null)
            {
                children.Add(m_stopConnectionMethod);
            }
    
            if (m_getConnectedDeviceIdMethod != null)
            {
                children.Add(m_getConnectedDeviceIdMethod);
            }
    
            if (m_getConnectedDeviceIdentifierMethod != null)
            {
                children.Add(m_getConnectedDeviceIdentifierMethod);
            }
    
            if (m_isConnectionInProgressMethod != null)
            {
                children.Add(m_isConnectionInProgressMethod);
            }
    
            if (m_isDeviceConnectedMethod != null)
            {
                children.Add(m_isDeviceConnectedMethod);
            }
    
            if (m_getErrorListMethod != null)
            {
                children.Add(m_getErrorListMethod);
            }
    
            if (m_clearErrorListMethod != null)
            {
                children.Add(m_clearErrorListMethod);
            }
    
            if (m_getEstimatedConnectionTimeMethod != null)
            {
                children.Add(m_getEstimatedConnectionTimeMethod);
            }
    
            if (m_getConnectionPropertiesMethod != null)
            {
                children.Add(m_getConnectionPropertiesMethod);
            }
    
            if (m_disconnectMethod != null)
            {
                children.Add(m_disconnectMethod);
            }
    
            if (m_pollDeviceMethod != null)
            {
                children.Add(m_pollDeviceMethod);
            }
    
            if (m_initializePollMethod != null)
            {
                children.Add(m_initializePollMethod);
            }
    
            if (m_getCurrentPollDeviceMethod != null)
            {
                children.Add(m_getCurrentPollDeviceMethod);
            }
    
            if (m_stopPollMethod != null)
            {
                children.Add(m_stopPollMethod);
            }
    
            if (m_getPollStatusMethod != null)
            {
                children.Add(m_getPollStatusMethod);
            }
    
            if (m_isPollInProgressMethod != null)
            {
                children.Add(m_isPollInProgressMethod);
            }
    
            if (m_getPollEstimatedTimeMethod != null)
            {
                children.Add(m_getPollEstimatedTimeMethod);
            }
    
            if (m_getPollErrorListMethod != null)
            {
                children.Add(m_getPollErrorListMethod);
            }
    
            if (m_getPollResultMethod != null)
            {
                children.Add(m_getPollResultMethod);
            }
    
            if (m_clearPollErrorListMethod != null)
            {
                children.Add(m_clearPollErrorListMethod);
            }
    
            if (m_getDeviceCommunicationStatusMethod != null)
            {
                children.Add(m_getDeviceCommunicationStatusMethod);
            }
    
            if (m_getSerialPortsStatusMethod != null)
            {
                children.Add(m_getSerialPortsStatusMethod);
            }
    
            if (m_devices != null)
            {
                children.Add(m_devices);
            }
    
            base.GetChildren(context, children);
        }
    
        /// <remarks />
        protected override BaseInstanceState FindChild(
            ISystemContext context,
            QualifiedName browseName,
            bool createOrReplace,
            BaseInstanceState replacement)
        {
            if (QualifiedName.IsNull(browseName))
            {
                return null;
            }
    
            BaseInstanceState instance = null;
    
            switch (browseName.Name)
            {
                case "InitializeConnect":
                {
                    if (createOrReplace)
                    {
                        if (InitializeConnect == null)
                        {
                            if (replacement == null)
                            {
                                InitializeConnect = new InitializeConnectMethodState(this);
                            }
                            else
                            {
                                InitializeConnect = (InitializeConnectMethodState)replacement;
                            }
                        }
                    }
    
                    instance = InitializeConnect;
                    break;
                }
    
                case "ConnectDevice":
                {
                    if (createOrReplace)
                    {
                        if (ConnectDevice == null)
                        {
                            if (replacement == null)
                            {
                                ConnectDevice = new ConnectDeviceMethodState(this);
                            }
                            else
                            {
                                ConnectDevice = (ConnectDeviceMethodState)replacement;
                            }
                        }
                    }
    
                    instance = ConnectDevice;
                    break;
                }
    
                case "StopConnection":
                {
                    if (createOrReplace)
                    {
                        if (StopConnection == null)
                        {
                            if (replacement == null)
                            {
                                StopConnection = new StopDeviceConnectionMethodState(this);
                            }
                            else
                            {
                                StopConnection = (StopDeviceConnectionMethodState)replacement;
                            }
                        }
                    }
    
                    instance = StopConnection;
                    break;
                }
    
                case "GetConnectedDeviceId":
                {
                    if (createOrReplace)
                    {
                        if (GetConnectedDeviceId == null)
                        {
                            if (replacement == null)
                            {
                                GetConnectedDeviceId = new GetConnectedDeviceIdMethodState(this);
                            }
                            else
                            {
                                GetConnectedDeviceId = (GetConnectedDeviceIdMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetConnectedDeviceId;
                    break;
                }
    
                case "GetConnectedDeviceIdentifier":
                {
                    if (createOrReplace)
                    {
                        if (GetConnectedDeviceIdentifier == null)
                        {
                            if (replacement == null)
                            {
                                GetConnectedDeviceIdentifier = new GetConnectedDeviceIdentifierMethodState(this);
                            }
                            else
                            {
                                GetConnectedDeviceIdentifier = (GetConnectedDeviceIdentifierMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetConnectedDeviceIdentifier;
                    break;
                }
    
                case "IsConnectionInProgress":
                {
                    if (createOrReplace)
                    {
                        if (IsConnectionInProgress == null)
                        {
                            if (replacement == null)
                            {
                                IsConnectionInProgress = new IsInProgressMethodState(this);
                            }
                            else
                            {
                                IsConnectionInProgress = (IsInProgressMethodState)replacement;
                            }
                        }
                    }
    
                    instance = IsConnectionInProgress;
                    break;
                }
    
                case "IsDeviceConnected":
                {
                    if (createOrReplace)
                    {
                        if (IsDeviceConnected == null)
                        {
                            if (replacement == null)
                            {
                                IsDeviceConnected = new IsConnectedMethodState(this);
                            }
                            else
                            {
                                IsDeviceConnected = (IsConnectedMethodState)replacement;
                            }
                        }
                    }
    
                    instance = IsDeviceConnected;
                    break;
                }
    
                case "GetErrorList":
                {
                    if (createOrReplace)
                    {
                        if (GetErrorList == null)
                        {
                            if (replacement == null)
                            {
                                GetErrorList = new GetErrorListMethodState(this);
                            }
                            else
                            {
                                GetErrorList = (GetErrorListMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetErrorList;
                    break;
                }
    
                case "ClearErrorList":
                {
                    if (createOrReplace)
                    {
                        if (ClearErrorList == null)
                        {
                            if (replacement == null)
                            {
                                ClearErrorList = new ClearErrorListMethodState(this);
                            }
                            else
                            {
                                ClearErrorList = (ClearErrorListMethodState)replacement;
                            }
                        }
                    }
    
                    instance = ClearErrorList;
                    break;
                }
    
                case "GetEstimatedConnectionTime":
                {
                    if (createOrReplace)
                    {
                        if (GetEstimatedConnectionTime == null)
                        {
                            if (replacement == null)
                            {
                                GetEstimatedConnectionTime = new GetEstimatedTimeMethodState(this);
                            }
                            else
                            {
                                GetEstimatedConnectionTime = (GetEstimatedTimeMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetEstimatedConnectionTime;
                    break;
                }
    
                case "GetConnectionProperties":
                {
                    if (createOrReplace)
                    {
                        if (GetConnectionProperties == null)
                        {
                            if (replacement == null)
                            {
                                GetConnectionProperties = new GetConnectionPropertiesMethodState(this);
                            }
                            else
                            {
                                GetConnectionProperties = (GetConnectionPropertiesMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetConnectionProperties;
                    break;
                }
    
                case "Disconnect":
                {
                    if (createOrReplace)
                    {
                        if (Disconnect == null)
                        {
                            if (replacement == null)
                            {
                                Disconnect = new DisconnectMethodState(this);
                            }
                            else
                            {
                                Disconnect = (DisconnectMethodState)replacement;
                            }
                        }
                    }
    
                    instance = Disconnect;
                    break;
                }
    
                case "PollDevice":
                {
                    if (createOrReplace)
                    {
                        if (PollDevice == null)
                        {
                            if (replacement == null)
                            {
                                PollDevice = new StartPollMethodState(this);
                            }
                            else
                            {
                                PollDevice = (StartPollMethodState)replacement;
                            }
                        }
                    }
    
                    instance = PollDevice;
                    break;
                }
    
                case "InitializePoll":
                {
                    if (createOrReplace)
                    {
                        if (InitializePoll == null)
                        {
                            if (replacement == null)
                            {
                                InitializePoll = new InitializePollMethodState(this);
                            }
                            else
                            {
                                InitializePoll = (InitializePollMethodState)replacement;
                            }
                        }
                    }
    
                    instance = InitializePoll;
                    break;
                }
    
                case "GetCurrentPollDevice":
                {
                    if (createOrReplace)
                    {
                        if (GetCurrentPollDevice == null)
                        {
                            if (replacement == null)
                            {
                                GetCurrentPollDevice = new GetCurrentPollDeviceMethodState(this);
                            }
                            else
                            {
                                GetCurrentPollDevice = (GetCurrentPollDeviceMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetCurrentPollDevice;
                    break;
                }
    
                case "StopPoll":
                {
                    if (createOrReplace)
                    {
                        if (StopPoll == null)
                        {
                            if (replacement == null)
                            {
                                StopPoll = new StopPollMethodState(this);
                            }
                            else
                            {
                                StopPoll = (StopPollMethodState)replacement;
                            }
                        }
                    }
    
                    instance = StopPoll;
                    break;
                }
    
                case "GetPollStatus":
                {
                    if (createOrReplace)
                    {
                        if (GetPollStatus == null)
                        {
                            if (replacement == null)
                            {
                                GetPollStatus = new PollStatusMethodState(this);
                            }
                            else
                            {
                                GetPollStatus = (PollStatusMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetPollStatus;
                    break;
                }
    
                case "IsPollInProgress":
                {
                    if (createOrReplace)
                    {
                        if (IsPollInProgress == null)
                        {
                            if (replacement == null)
                            {
                                IsPollInProgress = new IsPollInProgressMethodState(this);
                            }
                            else
                            {
                                IsPollInProgress = (IsPollInProgressMethodState)replacement;
                            }
                        }
                    }
    
                    instance = IsPollInProgress;
                    break;
                }
    
                case "GetPollEstimatedTime":
                {
                    if (createOrReplace)
                    {
                        if (GetPollEstimatedTime == null)
                        {
                            if (replacement == null)
                            {
                                GetPollEstimatedTime = new GetPollEstimatedTimeMethodState(this);
                            }
                            else
                            {
                                GetPollEstimatedTime = (GetPollEstimatedTimeMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetPollEstimatedTime;
                    break;
                }
    
                case "GetPollErrorList":
                {
                    if (createOrReplace)
                    {
                        if (GetPollErrorList == null)
                        {
                            if (replacement == null)
                            {
                                GetPollErrorList = new GetPollErrorListMethodState(this);
                            }
                            else
                            {
                                GetPollErrorList = (GetPollErrorListMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetPollErrorList;
                    break;
                }
    
                case "GetPollResult":
                {
                    if (createOrReplace)
                    {
                        if (GetPollResult == null)
                        {
                            if (replacement == null)
                            {
                                GetPollResult = new PollResultMethodState(this);
                            }
                            else
                            {
                                GetPollResult = (PollResultMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetPollResult;
                    break;
                }
    
                case "ClearPollErrorList":
                {
                    if (createOrReplace)
                    {
                        if (ClearPollErrorList == null)
                        {
                            if (replacement == null)
                            {
                                ClearPollErrorList = new ClearPollErrorListMethodState(this);
                            }
                            else
                            {
                                ClearPollErrorList = (ClearPollErrorListMethodState)replacement;
                            }
                        }
                    }
    
                    instance = ClearPollErrorList;
                    break;
                }
    
                case "GetDeviceCommunicationStatus":
                {
                    if (createOrReplace)
                    {
                        if (GetDeviceCommunicationStatus == null)
                        {
                            if (replacement == null)
                            {
                                GetDeviceCommunicationStatus = new GetDeviceCommunicationStatusMethodState(this);
                            }
                            else
                            {
                                GetDeviceCommunicationStatus = (GetDeviceCommunicationStatusMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetDeviceCommunicationStatus;
                    break;
                }
    
                case "GetSerialPortsStatus":
                {
                    if (createOrReplace)
                    {
                        if (GetSerialPortsStatus == null)
                        {
                            if (replacement == null)
                            {
                                GetSerialPortsStatus = new GetPortStatusMethodState(this);
                            }
                            else
                            {
                                GetSerialPortsStatus = (GetPortStatusMethodState)replacement;
                            }
                        }
                    }
    
                    instance = GetSerialPortsStatus;
                    break;
                }
    
                case "Devices":
                {
                    if (createOrReplace)
                    {
                        if (Devices == null)
                        {
                            if (replacement == null)
                            {
                                Devices = new FolderState(this);
                            }
                            else
                            {
                                Devices = (FolderState)replacement;
                            }
                        }
                    }
    
                    instance = Devices;
                    break;
                }
            }
    
            if (instance != null)
            {
                return instance;
            }
            
            return base.FindChild(context, browseName, createOrReplace, replacement);
        }
        #endregion
    }
    #endregion
}
