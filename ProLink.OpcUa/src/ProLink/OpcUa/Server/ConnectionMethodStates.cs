/*
 * Server-side method nodes that each turn a generic OPC UA call with untyped argument lists into
 * one strongly typed handler call. Each class is built by its Construct factory and gets behaviour
 * only when something assigns OnCall; otherwise it leaves the call to MethodState. The Uuid that
 * InitializeConnect returns as connectionId is the input that the stop, query and error-list
 * methods take, and the pollId from InitializePoll is what GetCurrentPollDevice takes. Nothing is
 * stored between calls, and any state lives in the handlers.
 */
using System.Collections.Generic;
using Opc.Ua;

namespace ProLink.OpcUa.Server
{
    // The NetworkType method states of the connection and poll methods that the generated model files name and do
    // not hold, written after the generated states beside them: each reads its input arguments in order, hands them
    // with its output arguments to its handler and returns the outputs the handler set.
    public class InitializeConnectMethodState : MethodState
    {
        /// <summary>
        /// Sets nothing beyond what MethodState does with parent.
        /// </summary>
        public InitializeConnectMethodState(NodeState parent) : base(parent)
        {
        }

        /// <summary>
        /// Declared with new, so it hides MethodState.Construct instead of overriding it: only code
        /// that names this class, for example through a delegate to this method, gets the subtype.
        /// </summary>
        public static new NodeState Construct(NodeState parent)
        {
            return new InitializeConnectMethodState(parent);
        }

        /// <summary>
        /// The casts assume a string input and a boxed Uuid output at index 0. A null or
        /// differently typed output slot makes the Uuid unboxing throw, and an empty list throws on
        /// indexing.
        /// </summary>
        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            string connectionParameters = (string)inputArguments[0];
            Uuid connectionId = (Uuid)outputArguments[0];

            // connectionId goes in holding the slot's current value and comes back with whatever
            // the handler left; it is copied back even when the handler returns a bad result.
            ServiceResult result = OnCall(context, this, objectId, connectionParameters, ref connectionId);
            outputArguments[0] = connectionId;
            return result;
        }

        /// <summary>
        /// A public delegate field, not an event, so it holds one handler and a new assignment
        /// replaces the old one; null sends calls back to MethodState.
        /// </summary>
        public InitializeConnectMethodStateMethodCallHandler OnCall;
    }

    public class StopDeviceConnectionMethodState : MethodState
    {
        public StopDeviceConnectionMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new StopDeviceConnectionMethodState(parent);
        }

        /// <summary>
        /// Only an input is read and outputArguments is never touched, so the handler can return
        /// nothing beyond its ServiceResult.
        /// </summary>
        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            Uuid connectionId = (Uuid)inputArguments[0];

            ServiceResult result = OnCall(context, this, objectId, connectionId);
            return result;
        }

        public StopDeviceConnectionMethodStateMethodCallHandler OnCall;
    }

    public class GetConnectedDeviceIdMethodState : MethodState
    {
        public GetConnectedDeviceIdMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new GetConnectedDeviceIdMethodState(parent);
        }

        /// <summary>
        /// Same shape as InitializeConnect but reversed: the Uuid is the input and a string is the
        /// output. A null output slot is fine here because casting null to string does not throw,
        /// while a null input still makes the Uuid unboxing throw.
        /// </summary>
        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            Uuid connectionId = (Uuid)inputArguments[0];
            string deviceId = (string)outputArguments[0];

            ServiceResult result = OnCall(context, this, objectId, connectionId, ref deviceId);
            outputArguments[0] = deviceId;
            return result;
        }

        public GetConnectedDeviceIdMethodStateMethodCallHandler OnCall;
    }

    public class GetConnectedDeviceIdentifierMethodState : MethodState
    {
        public GetConnectedDeviceIdentifierMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new GetConnectedDeviceIdentifierMethodState(parent);
        }

        /// <summary>
        /// Differs from GetConnectedDeviceIdMethodState only in the handler type and the name of
        /// the returned string.
        /// </summary>
        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            Uuid connectionId = (Uuid)inputArguments[0];
            string deviceIdentifier = (string)outputArguments[0];

            ServiceResult result = OnCall(context, this, objectId, connectionId, ref deviceIdentifier);
            outputArguments[0] = deviceIdentifier;
            return result;
        }

        public GetConnectedDeviceIdentifierMethodStateMethodCallHandler OnCall;
    }

    public class IsInProgressMethodState : MethodState
    {
        public IsInProgressMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new IsInProgressMethodState(parent);
        }

        /// <summary>
        /// The output slot must already hold a boxed bool; unboxing null or another type throws
        /// before the handler runs.
        /// </summary>
        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            Uuid connectionId = (Uuid)inputArguments[0];
            bool progressStatus = (bool)outputArguments[0];

            ServiceResult result = OnCall(context, this, objectId, connectionId, ref progressStatus);
            // Written back even when the handler reports failure, so the caller can read a value
            // alongside a bad status.
            outputArguments[0] = progressStatus;
            return result;
        }

        public IsInProgressMethodStateMethodCallHandler OnCall;
    }

    public class IsConnectedMethodState : MethodState
    {
        public IsConnectedMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new IsConnectedMethodState(parent);
        }

        /// <summary>
        /// Same pattern as IsInProgressMethodState: the bool passed by ref starts as the slot's
        /// value, so a handler that leaves it alone returns that value unchanged.
        /// </summary>
        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            Uuid connectionId = (Uuid)inputArguments[0];
            bool connectionStatus = (bool)outputArguments[0];

            ServiceResult result = OnCall(context, this, objectId, connectionId, ref connectionStatus);
            outputArguments[0] = connectionStatus;
            return result;
        }

        public IsConnectedMethodStateMethodCallHandler OnCall;
    }

    public class GetErrorListMethodState : MethodState
    {
        public GetErrorListMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new GetErrorListMethodState(parent);
        }

        /// <summary>
        /// The error list comes back as a single string, and how entries are joined is left to the
        /// handler.
        /// </summary>
        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            Uuid connectionId = (Uuid)inputArguments[0];
            string errorString = (string)outputArguments[0];

            // errorString starts as the slot's current value, which may be null, and the handler
            // may leave it that way.
            ServiceResult result = OnCall(context, this, objectId, connectionId, ref errorString);
            outputArguments[0] = errorString;
            return result;
        }

        public GetErrorListMethodStateMethodCallHandler OnCall;
    }

    public class ClearErrorListMethodState : MethodState
    {
        public ClearErrorListMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new ClearErrorListMethodState(parent);
        }

        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            // As with StopDeviceConnection, the outcome reaches the caller only through the
            // returned ServiceResult.
            Uuid connectionId = (Uuid)inputArguments[0];

            ServiceResult result = OnCall(context, this, objectId, connectionId);
            return result;
        }

        public ClearErrorListMethodStateMethodCallHandler OnCall;
    }

    public class GetEstimatedTimeMethodState : MethodState
    {
        public GetEstimatedTimeMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new GetEstimatedTimeMethodState(parent);
        }

        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            Uuid connectionId = (Uuid)inputArguments[0];
            // Unboxing to int needs a boxed Int32 in the slot; a boxed long, uint or double throws
            // InvalidCastException even when the number would fit.
            int estimatedTime = (int)outputArguments[0];

            ServiceResult result = OnCall(context, this, objectId, connectionId, ref estimatedTime);
            outputArguments[0] = estimatedTime;
            return result;
        }

        public GetEstimatedTimeMethodStateMethodCallHandler OnCall;
    }

    public class GetConnectionPropertiesMethodState : MethodState
    {
        public GetConnectionPropertiesMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new GetConnectionPropertiesMethodState(parent);
        }

        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            Uuid connectionId = (Uuid)inputArguments[0];
            string connectionProperties = (string)outputArguments[0];

            // The properties come back as one string, and any structure inside it is for the
            // handler to define.
            ServiceResult result = OnCall(context, this, objectId, connectionId, ref connectionProperties);
            outputArguments[0] = connectionProperties;
            return result;
        }

        public GetConnectionPropertiesMethodStateMethodCallHandler OnCall;
    }

    public class InitializePollMethodState : MethodState
    {
        public InitializePollMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new InitializePollMethodState(parent);
        }

        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            // Mirrors InitializeConnect: a string of connection parameters goes in and a Uuid
            // comes out, here named pollId and taken as input by GetCurrentPollDevice.
            string connectionParameters = (string)inputArguments[0];
            Uuid pollId = (Uuid)outputArguments[0];

            // The handler's result is the call's only status, and pollId is written back whatever
            // that status is.
            ServiceResult result = OnCall(context, this, objectId, connectionParameters, ref pollId);
            outputArguments[0] = pollId;
            return result;
        }

        public InitializePollMethodStateMethodCallHandler OnCall;
    }

    public class GetCurrentPollDeviceMethodState : MethodState
    {
        public GetCurrentPollDeviceMethodState(NodeState parent) : base(parent)
        {
        }

        public static new NodeState Construct(NodeState parent)
        {
            return new GetCurrentPollDeviceMethodState(parent);
        }

        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            // Takes the pollId that InitializePoll handed out and passes it on unchecked, so any
            // test that the id is known falls to the handler.
            Uuid pollId = (Uuid)inputArguments[0];
            string deviceInfo = (string)outputArguments[0];

            ServiceResult result = OnCall(context, this, objectId, pollId, ref deviceInfo);
            outputArguments[0] = deviceInfo;
            return result;
        }

        /// <summary>
        /// Leaving this null makes every call to the node take MethodState's path, as with the
        /// other classes here.
        /// </summary>
        public GetCurrentPollDeviceMethodStateMethodCallHandler OnCall;
    }
}
