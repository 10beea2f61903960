using System.Collections.Generic;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Common.Util;
using ProLink.Core.Util;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// What the Modbus channels share: the IChannel members that queue a query and wait for its
    /// answer, the priority queue their worker thread takes requests from, the receive buffer
    /// with its parse cursors, and the reference count of the data sources that use the channel.
    /// A subclass runs the worker thread, checks and wraps each query (IsValidRequest,
    /// PreProcessRequest) and parses the replies into m_DataBuffer.
    /// </summary>
    public abstract class ModbusChannelBase
    {
        protected const int MAX_BUFFER = 2048;

        protected NamedProperties _ConnectionProperties;

        /// <summary>Requests waiting for the worker thread, most urgent (lowest IOPriority) first.</summary>
        protected readonly PriorityQueue<ModbusRequest> RequestQueue = new PriorityQueue<ModbusRequest>();

        protected ModbusRequest m_CurrentRequest;
        protected byte[] m_CurrentModbusRequestData;
        protected byte[] m_CurrentModbusResponseData;
        protected DiagnosticInfo m_CurrentDiagnosticInfo;
        protected uint m_ErrorCode;
        protected ModbusMasterRequestState m_SendState = ModbusMasterRequestState.None;

        /// <summary>Received bytes: m_CurrentPosition is where the next read goes, m_ProcessCursorPosition the next byte to parse, m_FrameStart the first byte of the reply.</summary>
        protected readonly byte[] m_DataBuffer = new byte[MAX_BUFFER];
        protected int m_CurrentPosition;
        protected int m_ProcessCursorPosition;
        protected int m_FrameStart;
        protected ModbusFrame m_ResponseFrame;
        protected ModbusFrameState m_FrameState = ModbusFrameState.None;
        protected IEnumerator<ModbusFrameState> m_FrameEnum;

        protected int m_TransmissionMode;
        protected int m_TimeoutPeriod = 1000;
        protected readonly HiPerfTimer m_Timer = new HiPerfTimer();

        protected volatile bool m_StopMaster;
        protected volatile bool m_IsRunning;
        protected volatile bool _ThreadStarted;

        private readonly List<IDataSource> _DataSources = new List<IDataSource>();
        private int _ReferenceCount;

        /// <summary>Set to end the worker thread's loop.</summary>
        public bool StopMaster
        {
            get { return m_StopMaster; }
            set { m_StopMaster = value; }
        }

        public string Name { get; set; }

        public NamedProperties Settings
        {
            get { return _ConnectionProperties; }
        }

        /// <summary>
        /// Checks and wraps the query, then queues it; the returned AsyncQueryResult is completed
        /// by the worker thread.
        /// </summary>
        public System.IAsyncResult ExecuteQuery(ChannelQuery query, int maxRetry, IOPriority priority)
        {
            Guard.ArgumentNotNull(query, "query");
            AsyncQueryResult result = new AsyncQueryResult();
            if (!IsValidRequest(query))
            {
                result.Response.StatusCode = StatusCode.Bad.Code;
                result.Response.DiagnosticInfo = new DiagnosticInfo(StatusCode.Bad, ProLinkNamespace.Modbus, ModbusErrors.InvalidRtuRequest);
                result.IsCompleted = true;
                return result;
            }
            PreProcessRequest(query);
            RequestQueue.Enqueue(new ModbusRequest(query, maxRetry, result, priority));
            return result;
        }

        /// <summary>
        /// Queues the query and waits until the worker thread has answered it. A query left when
        /// the worker thread has stopped is answered with a communication error.
        /// </summary>
        public ChannelResponse ExecuteQuerySync(ChannelQuery query, int maxRetry, IOPriority priority)
        {
            AsyncQueryResult result = (AsyncQueryResult)ExecuteQuery(query, maxRetry, priority);
            while (!result.IsCompleted && m_IsRunning)
            {
                Thread.Sleep(1);
            }
            if (!result.IsCompleted)
            {
                result.Response.StatusCode = StatusCode.BadCommunicationCode;
                result.Response.DiagnosticInfo = new DiagnosticInfo((StatusCode)StatusCode.BadCommunicationCode, "The channel is not running");
            }
            return result.Response;
        }

        public void RequestChannel(IDataSource dataSource)
        {
            lock (_DataSources)
            {
                _DataSources.Add(dataSource);
                _ReferenceCount++;
            }
        }

        /// <summary>
        /// On the last release the channel is unregistered and shut down, so the next
        /// GetOrCreateChannel makes a new one.
        /// </summary>
        public void ReleaseChannel(IDataSource dataSource)
        {
            lock (_DataSources)
            {
                _DataSources.Remove(dataSource);
                _ReferenceCount--;
                if (_ReferenceCount > 0)
                {
                    return;
                }
            }
            ObjectRegistry.RemoveComponentInstance(Name, typeof(IChannel));
            StopMaster = true;
            ((IChannel)this).Shutdown();
        }

        /// <summary>Empties the receive buffer before a request is sent.</summary>
        protected void Reset()
        {
            m_CurrentPosition = 0;
            m_ProcessCursorPosition = 0;
            m_FrameStart = 0;
        }

        /// <summary>Whether the protocol can send this query.</summary>
        protected abstract bool IsValidRequest(ChannelQuery query);

        /// <summary>Rewrites the query's RTU frames into the form the protocol sends.</summary>
        protected abstract void PreProcessRequest(ChannelQuery query);
    }
}
