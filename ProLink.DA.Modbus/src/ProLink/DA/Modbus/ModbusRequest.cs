using System;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Represents a request to be submitted to a ModbusProtocol.
    /// </summary>
    public class ModbusRequest : IComparable<ModbusRequest>
    {
        private ProLink.Core.ChannelQuery _Query;
        private int _MaxRetry;
        private ProLink.Core.AsyncQueryResult _AsyncResult;


        /// <summary>
        /// Gets or sets the IO Priority of this request. 
        /// </summary>
        /// <remarks>High priority requests are processed before lower priority requests.</remarks>
        public ProLink.Core.IOPriority Priority { get; set; }


        /// <summary>
        /// Initializes a new instance of the ModbusRequest class. 
        /// </summary>
        public ModbusRequest()
        {
            // Requests default to Low unless a priority is given.
            this.Priority = ProLink.Core.IOPriority.Low;
        }


        /// <summary>
        /// Initializes a new instance of the ModbusRequest class. 
        /// </summary>
        /// <param name="query">the query for this modbus request</param>
        /// <param name="maxRetry">the maximum number of times to try this query if there is no response</param>
        /// <param name="asyncRequest">asynchronous result object that will be signalled when the query is complete</param>
        public ModbusRequest(ProLink.Core.ChannelQuery query, int maxRetry, ProLink.Core.AsyncQueryResult asyncRequest)
        {
            _Query = query;
            // MaxRetry is stored as given; no range is enforced here.
            _MaxRetry = maxRetry;
            _AsyncResult = asyncRequest;

            // Same default priority as the parameterless constructor.
            this.Priority = ProLink.Core.IOPriority.Low;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusRequest"/> class. 
        /// </summary>
        /// <param name="query">The query for this modbus request</param>
        /// <param name="maxRetry">The maximum number of times to try this query if there is no response</param>
        /// <param name="asyncRequest">Asynchronous result object that will be signalled when the query is complete</param>
        /// <param name="priority">The I/O Priority of this request</param>
        public ModbusRequest(ProLink.Core.ChannelQuery query, int maxRetry, ProLink.Core.AsyncQueryResult asyncRequest, ProLink.Core.IOPriority priority)
        {
            _Query = query;
            _MaxRetry = maxRetry;
            _AsyncResult = asyncRequest;

            this.Priority = priority;
        }

        /// <summary>
        /// Gets or sets the query for this modbus request.
        /// </summary>
        /// <value>
        /// The query for this modbus request.
        /// </value>
        public ProLink.Core.ChannelQuery Query
        {
            get { return _Query; }
            set { _Query = value; }
        }


        /// <summary>
        /// Gets or sets the maximum number of times to try the query if there is no response.
        /// </summary>
        /// <value>
        /// The maximum number of times to try the query if there is no response.
        /// </value>
        public int MaxRetry
        {
            get { return _MaxRetry; }
            set { _MaxRetry = value; }
        }


        /// <summary>
        /// Gets or sets the asynchronous request.
        /// </summary>
        /// <value>
        /// Asynchronous result object that will be signalled when the query is complete.
        /// </value>
        public ProLink.Core.AsyncQueryResult AsyncResult
        {
            get { return _AsyncResult; }
            set { _AsyncResult = value; }
        }

        #region IComparable Members

        /// <summary>
        /// Compares an instance to an instance of the same type and returns an indication of their relative values. 
        /// </summary>
        /// <param name="other">An instance to compare to this instance.</param>
        /// <returns>
        /// Less than zero if this instance is less than value; zero if the this instance is equal to value, or greater than 
        /// zero if this instance is greater than value.
        /// </returns>
        public int CompareTo(ModbusRequest other)
        {
            // Only priority is compared; equal priorities give 0, so ordering among them depends
            // on the container.
            if (this.Priority < other.Priority)
                return -1;

            if (this.Priority > other.Priority)
                return 1;

            return 0;
        }

        #endregion
    }
}
