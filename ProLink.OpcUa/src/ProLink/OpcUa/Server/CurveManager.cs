using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using Opc.Ua;
using ProLink.OpcUa.Server;

namespace ProLink.OpcUa.Server
{
    #region GetDeviceCommunicationStatusMethodState Class
    #if (!OPCUA_EXCLUDE_GetDeviceCommunicationStatusMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class GetDeviceCommunicationStatusMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public GetDeviceCommunicationStatusMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new GetDeviceCommunicationStatusMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABACYAAABH" + "ZXREZXZpY2VDb21tdW5pY2F0aW9uU3RhdHVzTWV0aG9kVHlwZQEBJgAALwEBJgAmAAAAAQH/" + "////AgAAABVgqQoCAAAAAAAOAAAASW5wdXRBcmd1bWVudHMBAScAAC4ARCcAAACWAQAAAAEA" + "KgEBKAAAAAgAAABkZXZpY2VJRAAM/////wAAAAADAAAAAAkAAABEZXZpY2UgSUQBACgBAQAA" + "AAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1dEFyZ3VtZW50cwEBKAAALgBEKAAAAJYB" + "AAAAAQAqAQE4AAAABgAAAHN0YXR1cwAG/////wAAAAADAAAAABsAAABEZXZpY2UgY29tbXVu" + "aWNhdGlvbiBzdGF0dXMBACgBAQAAAAEB/////wAAAAA=";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            string deviceID = (string)inputArguments[0];
            int status = (int)outputArguments[0];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    deviceID,
                    ref status);
            }
            
            outputArguments[0] = status;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new GetDeviceCommunicationStatusMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion

    #region StartPollMethodState Class
    #if (!OPCUA_EXCLUDE_StartPollMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class StartPollMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public StartPollMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new StartPollMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABABMAAABT" + "dGFydFBvbGxNZXRob2RUeXBlAQEpAAAvAQEpACkAAAABAf////8CAAAAFWCpCgIAAAAAAA4A" + "AABJbnB1dEFyZ3VtZW50cwEBKgAALgBEKgAAAJYBAAAAAQAqAQEkAAAABgAAAHBvbGxJZAAO" + "/////wAAAAADAAAAAAcAAABwb2xsIGlkAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8A" + "AABPdXRwdXRBcmd1bWVudHMBASsAAC4ARCsAAACWAgAAAAEAKgEBHQAAAAoAAABTdGF0dXND" + "b2RlAAb/////AAAAAAEAAAAAAQAqAQEhAAAADgAAAERpYWdub3N0aWNJbmZvAAz/////AAAA" + "AAEAAAAAAQAoAQEAAAABAf////8AAAAA";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            Uuid pollId = (Uuid)inputArguments[0];
            int statusCode = (int)outputArguments[0];
            string diagnosticInfo = (string)outputArguments[1];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    pollId,
                    ref statusCode,
                    ref diagnosticInfo);
            }
            
            outputArguments[0] = statusCode;
            outputArguments[1] = diagnosticInfo;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new StartPollMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion

    #region StopPollMethodState Class
    #if (!OPCUA_EXCLUDE_StopPollMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class StopPollMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public StopPollMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new StopPollMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABABIAAABT" + "dG9wUG9sbE1ldGhvZFR5cGUBASwAAC8BASwALAAAAAEB/////wIAAAAVYKkKAgAAAAAADgAA" + "AElucHV0QXJndW1lbnRzAQEtAAAuAEQtAAAAlgEAAAABACoBAUwAAAAGAAAAcG9sbElEAA7/" + "////AAAAAAMAAAAALwAAAEhvdyBmcmVxdWVudGx5IHRvIHNjYW4gdmFsdWVzIHdoZW4gY2Fs" + "aWJyYXRpbmcuAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8AAABPdXRwdXRBcmd1bWVu" + "dHMBAS4AAC4ARC4AAACWAQAAAAEAKgEBHgAAAAsAAABSZXN1bHRWYWx1ZQAM/////wAAAAAB" + "AAAAAAEAKAEBAAAAAQH/////AAAAAA==";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            Uuid pollId = (Uuid)inputArguments[0];
            string resultValue = (string)outputArguments[0];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    pollId,
                    ref resultValue);
            }
            
            outputArguments[0] = resultValue;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new StopPollMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion

    #region PollStatusMethodState Class
    #if (!OPCUA_EXCLUDE_PollStatusMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class PollStatusMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public PollStatusMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new PollStatusMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABABQAAABQ" + "b2xsU3RhdHVzTWV0aG9kVHlwZQEBLwAALwEBLwAvAAAAAQH/////AgAAABVgqQoCAAAAAAAO" + "AAAASW5wdXRBcmd1bWVudHMBATAAAC4ARDAAAACWAQAAAAEAKgEBTAAAAAYAAABwb2xsSUQA" + "Dv////8AAAAAAwAAAAAvAAAASG93IGZyZXF1ZW50bHkgdG8gc2NhbiB2YWx1ZXMgd2hlbiBj" + "YWxpYnJhdGluZy4BACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1dEFyZ3Vt" + "ZW50cwEBMQAALgBEMQAAAJYCAAAAAQAqAQEeAAAACwAAAFJlc3VsdFZhbHVlAAz/////AAAA" + "AAEAAAAAAQAqAQEjAAAAEAAAAEVycm9ySW5mb3JtYXRpb24ADP////8AAAAAAQAAAAABACgB" + "AQAAAAEB/////wAAAAA=";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            Uuid pollId = (Uuid)inputArguments[0];
            string resultValue = (string)outputArguments[0];
            string errorInformation = (string)outputArguments[1];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    pollId,
                    ref resultValue,
                    ref errorInformation);
            }
            
            outputArguments[0] = resultValue;
            outputArguments[1] = errorInformation;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new PollStatusMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion

    #region IsPollInProgressMethodState Class
    #if (!OPCUA_EXCLUDE_IsPollInProgressMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class IsPollInProgressMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public IsPollInProgressMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new IsPollInProgressMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABABoAAABJ" + "c1BvbGxJblByb2dyZXNzTWV0aG9kVHlwZQEBMgAALwEBMgAyAAAAAQH/////AgAAABVgqQoC" + "AAAAAAAOAAAASW5wdXRBcmd1bWVudHMBATMAAC4ARDMAAACWAQAAAAEAKgEBTAAAAAYAAABw" + "b2xsSUQADv////8AAAAAAwAAAAAvAAAASG93IGZyZXF1ZW50bHkgdG8gc2NhbiB2YWx1ZXMg" + "d2hlbiBjYWxpYnJhdGluZy4BACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1" + "dEFyZ3VtZW50cwEBNAAALgBENAAAAJYBAAAAAQAqAQEeAAAACwAAAFJlc3VsdFZhbHVlAAH/" + "////AAAAAAEAAAAAAQAoAQEAAAABAf////8AAAAA";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            Uuid pollId = (Uuid)inputArguments[0];
            bool resultValue = (bool)outputArguments[0];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    pollId,
                    ref resultValue);
            }
            
            outputArguments[0] = resultValue;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new IsPollInProgressMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion

    #region GetPollEstimatedTimeMethodState Class
    #if (!OPCUA_EXCLUDE_GetPollEstimatedTimeMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class GetPollEstimatedTimeMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public GetPollEstimatedTimeMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new GetPollEstimatedTimeMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABAB4AAABH" + "ZXRQb2xsRXN0aW1hdGVkVGltZU1ldGhvZFR5cGUBATUAAC8BATUANQAAAAEB/////wIAAAAV" + "YKkKAgAAAAAADgAAAElucHV0QXJndW1lbnRzAQE2AAAuAEQ2AAAAlgEAAAABACoBAUwAAAAG" + "AAAAcG9sbElEAA7/////AAAAAAMAAAAALwAAAEhvdyBmcmVxdWVudGx5IHRvIHNjYW4gdmFs" + "dWVzIHdoZW4gY2FsaWJyYXRpbmcuAQAoAQEAAAABAf////8AAAAAFWCpCgIAAAAAAA8AAABP" + "dXRwdXRBcmd1bWVudHMBATcAAC4ARDcAAACWAQAAAAEAKgEBIAAAAA0AAABlc3RpbWF0ZWRU" + "aW1lAAb/////AAAAAAEAAAAAAQAoAQEAAAABAf////8AAAAA";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            Uuid pollId = (Uuid)inputArguments[0];
            int estimatedTime = (int)outputArguments[0];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    pollId,
                    ref estimatedTime);
            }
            
            outputArguments[0] = estimatedTime;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new GetPollEstimatedTimeMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion

    #region GetPollErrorListMethodState Class
    #if (!OPCUA_EXCLUDE_GetPollErrorListMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class GetPollErrorListMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public GetPollErrorListMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new GetPollErrorListMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABABoAAABH" + "ZXRQb2xsRXJyb3JMaXN0TWV0aG9kVHlwZQEBOAAALwEBOAA4AAAAAQH/////AgAAABVgqQoC" + "AAAAAAAOAAAASW5wdXRBcmd1bWVudHMBATkAAC4ARDkAAACWAQAAAAEAKgEBTAAAAAYAAABw" + "b2xsSUQADv////8AAAAAAwAAAAAvAAAASG93IGZyZXF1ZW50bHkgdG8gc2NhbiB2YWx1ZXMg" + "d2hlbiBjYWxpYnJhdGluZy4BACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1" + "dEFyZ3VtZW50cwEBOgAALgBEOgAAAJYBAAAAAQAqAQEeAAAACwAAAGVycm9yU3RyaW5nAAz/" + "////AAAAAAEAAAAAAQAoAQEAAAABAf////8AAAAA";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            Uuid pollId = (Uuid)inputArguments[0];
            string errorString = (string)outputArguments[0];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    pollId,
                    ref errorString);
            }
            
            outputArguments[0] = errorString;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new GetPollErrorListMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion

    #region PollResultMethodState Class
    #if (!OPCUA_EXCLUDE_PollResultMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class PollResultMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public PollResultMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new PollResultMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABABQAAABQ" + "b2xsUmVzdWx0TWV0aG9kVHlwZQEBOwAALwEBOwA7AAAAAQH/////AgAAABVgqQoCAAAAAAAO" + "AAAASW5wdXRBcmd1bWVudHMBATwAAC4ARDwAAACWAQAAAAEAKgEBTAAAAAYAAABwb2xsSUQA" + "Dv////8AAAAAAwAAAAAvAAAASG93IGZyZXF1ZW50bHkgdG8gc2NhbiB2YWx1ZXMgd2hlbiBj" + "YWxpYnJhdGluZy4BACgBAQAAAAEB/////wAAAAAVYKkKAgAAAAAADwAAAE91dHB1dEFyZ3Vt" + "ZW50cwEBPQAALgBEPQAAAJYDAAAAAQAqAQEdAAAACgAAAFN0YXR1c0NvZGUABv////8AAAAA" + "AQAAAAABACoBAR0AAAAKAAAAUG9sbE91dHB1dAAM/////wAAAAABAAAAAAEAKgEBIQAAAA4A" + "AABEaWFnbm9zdGljSW5mbwAM/////wAAAAABAAAAAAEAKAEBAAAAAQH/////AAAAAA==";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            Uuid pollId = (Uuid)inputArguments[0];
            int statusCode = (int)outputArguments[0];
            string pollOutput = (string)outputArguments[1];
            string diagnosticInfo = (string)outputArguments[2];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    pollId,
                    ref statusCode,
                    ref pollOutput,
                    ref diagnosticInfo);
            }
            
            outputArguments[0] = statusCode;
            outputArguments[1] = pollOutput;
            outputArguments[2] = diagnosticInfo;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new PollResultMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion

    #region ClearPollErrorListMethodState Class
    #if (!OPCUA_EXCLUDE_ClearPollErrorListMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class ClearPollErrorListMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public ClearPollErrorListMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new ClearPollErrorListMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABABwAAABD" + "bGVhclBvbGxFcnJvckxpc3RNZXRob2RUeXBlAQE+AAAvAQE+AD4AAAABAf////8CAAAAFWCp" + "CgIAAAAAAA4AAABJbnB1dEFyZ3VtZW50cwEBPwAALgBEPwAAAJYBAAAAAQAqAQFMAAAABgAA" + "AHBvbGxJZAAO/////wAAAAADAAAAAC8AAABIb3cgZnJlcXVlbnRseSB0byBzY2FuIHZhbHVl" + "cyB3aGVuIGNhbGlicmF0aW5nLgEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0" + "cHV0QXJndW1lbnRzAQFAAAAuAERAAAAAlgEAAAABACoBAR4AAAALAAAAZXJyb3JTdHJpbmcA" + "DP////8AAAAAAQAAAAABACgBAQAAAAEB/////wAAAAA=";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            Uuid pollId = (Uuid)inputArguments[0];
            string errorString = (string)outputArguments[0];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    pollId,
                    ref errorString);
            }
            
            outputArguments[0] = errorString;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new ClearPollErrorListMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion

    #region DisconnectMethodState Class
    #if (!OPCUA_EXCLUDE_DisconnectMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class DisconnectMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public DisconnectMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new DisconnectMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABABQAAABE" + "aXNjb25uZWN0TWV0aG9kVHlwZQEBQQAALwEBQQBBAAAAAQH/////AgAAABVgqQoCAAAAAAAO" + "AAAASW5wdXRBcmd1bWVudHMBAUIAAC4AREIAAACWAQAAAAEAKgEBTgAAAAgAAABkZXZpY2VJ" + "RAAM/////wAAAAADAAAAAC8AAABIb3cgZnJlcXVlbnRseSB0byBzY2FuIHZhbHVlcyB3aGVu" + "IGNhbGlicmF0aW5nLgEAKAEBAAAAAQH/////AAAAABVgqQoCAAAAAAAPAAAAT3V0cHV0QXJn" + "dW1lbnRzAQFDAAAuAERDAAAAlgEAAAABACoBAR4AAAALAAAAUmVzdWx0VmFsdWUADP////8A" + "AAAAAQAAAAABACgBAQAAAAEB/////wAAAAA=";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            string deviceID = (string)inputArguments[0];
            string resultValue = (string)outputArguments[0];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    deviceID,
                    ref resultValue);
            }
            
            outputArguments[0] = resultValue;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new DisconnectMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion

    #region GetPortStatusMethodState Class
    #if (!OPCUA_EXCLUDE_GetPortStatusMethodState)
    
    /// <summary>
    /// Stores an instance of the a UA Method.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public class GetPortStatusMethodState : MethodState
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public GetPortStatusMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns a new instance.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>The new instance.</returns>
        public static new NodeState Construct(NodeState parent)
        {
            return new GetPortStatusMethodState(parent);
        }
        #endregion

        #region Initialization String
        private const string InitializationString = "AQAAABsAAABodHRwOi8vdGVtcHVyaS5vcmcvVUEvTkREQS//////BGGCCgQAAAABABcAAABH" + "ZXRQb3J0U3RhdHVzTWV0aG9kVHlwZQEBRAAALwEBRABEAAAAAQH/////AQAAABVgqQoCAAAA" + "AAAPAAAAT3V0cHV0QXJndW1lbnRzAQFFAAAuAERFAAAAlgEAAAABACoBAR0AAAAKAAAAUG9y" + "dFN0YXR1cwAM/////wAAAAABAAAAAAEAKAEBAAAAAQH/////AAAAAA==";
        #endregion
        
        #region State Overrides
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Initialize(ISystemContext context)
        {
            Initialize(context, InitializationString);
            InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Initializes any optional children defined for the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void InitializeOptionalChildren(ISystemContext context)
        {
            base.InitializeOptionalChildren(context);
        }
        
        /// <summary>
        /// Invokes the method, returns the result and output argument.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The NodeId of the object.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method call.</returns>
        protected override ServiceResult Call(
            ISystemContext context, 
            NodeId objectId, 
            IList<object> inputArguments, 
            IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            ServiceResult result = null;
            
            string resultValue = (string)outputArguments[0];

            if (OnCall != null)
            {
                result = OnCall(
                    context,
                    this,
                    objectId,
                    ref resultValue);
            }
            
            outputArguments[0] = resultValue;

            return result;
        }
        #endregion
        
        #region Private Fields
        #endregion
        
        #region Public Properties
        /// <remarks />
        public new GetPortStatusMethodStateMethodCallHandler OnCall;
        #endregion
    }
    #endif
    #endregion
}
