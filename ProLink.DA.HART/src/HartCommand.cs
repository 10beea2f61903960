/*
 * Builds a HART request frame from a command's configured request parameters, sends it over a
 * channel and decodes the reply into its response parameters. The constructor takes the frame
 * type, command number and name from a HartCommandDefinition. It keeps the data source both as
 * IHartDataSource and as HartDataSource: Pack reads address and identity from the first and the
 * master type from the second. ExecuteCommand runs Pack, waits until the channel query completes,
 * then calls Unpack and records the connection state on the data source. Subclasses fill
 * Request.Parameters before a send and Response.Parameters before a reply is decoded, and they
 * override the Read and Write operations they support.
 */
using System;
using System.Collections.ObjectModel;
using ProLink.Core;
using ProLink.Core.Util;
using System.Threading;

namespace ProLink.DA.HART
{
    using NLog;

    public abstract class HartCommand
    {        
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private int _number;
        private string _name;

        protected HartConfiguration Configuration;
        public HartCommandRequest Request;
        public HartCommandResponse Response;
        protected IHartDataSource DataSource;
        protected IChannel Channel;
        /// <summary>
        /// Supplies the request and reply parameter tags and the CommandStatus table that Unpack
        /// consults; it stays null after the parameterless constructor.
        /// </summary>
        protected HartCommandDefinition _tag = null;
        /// <summary>
        /// Unpack sets this and the next field from the first two data bytes of the last decoded
        /// reply: the response code and the device status byte.
        /// </summary>
        protected byte CommandResponseStatusCode;
        protected byte CommandDeviceStatusCode;
        /// <summary>
        /// Stays Short unless the constructor maps the tag's frame type; Pack chooses the delimiter
        /// and the addressing from it.
        /// </summary>
        private HartFrameType _frameType = HartFrameType.Short;
        /// <summary>
        /// Null when the data source passed in is not a HartDataSource; Pack reads MasterType from
        /// it.
        /// </summary>
        protected HartDataSource ax;

        #region The data source under the names the commands use

        /// <summary>
        /// The commands reach their data source (ax) under these names too; ClearSlots and
        /// ModbusOverHartReadCommand set it through theirs.
        /// </summary>
        protected HartDataSource _hartDataSource { get { return ax; } set { ax = value; DataSource = value; } }
        /// <summary>
        /// Like _hartDataSource, setting this updates both ax and DataSource so they refer to the
        /// same object; the names below only read ax.
        /// </summary>
        protected HartDataSource _device { get { return ax; } set { ax = value; DataSource = value; } }
        protected HartDataSource _dataSource { get { return ax; } }
        protected HartDataSource _datasource { get { return ax; } }
        protected HartDataSource dataSource { get { return ax; } }
        protected HartDataSource _identityChannel { get { return ax; } }
        protected HartDataSource _HartCommand { get { return ax; } }
        protected HartDataSource _impl { get { return ax; } }
        protected HartDataSource Ux { get { return ax; } }
        protected HartDataSource HartDataSource { get { return ax; } }

        /// <summary>
        /// These go through DataSource rather than ax, so they need the data source to implement
        /// IHartDataSource.
        /// </summary>
        protected IHartDataSource GetIndexChannel() { return DataSource; }
        protected object GetIndexItemValue(string name) { return DataSource.GetIndexItemValue(name); }
        protected void SetIndexItemValue(string name, object value) { DataSource.SetIndexItemValue(name, value); }

        #endregion

        /// <summary>
        /// Retry count passed to Channel.ExecuteQuery with each send in ExecuteCommand.
        /// </summary>
        protected const int MAX_RETRY = 3;

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public HartFrameType FrameType
        {
            get { return _frameType; }
            set { _frameType = value; }
        }

        /// <summary>
        /// Leaves Channel, Configuration, DataSource and _tag null, so ExecuteCommand, Pack, Unpack
        /// and the parameter-collection helpers need them set before use.
        /// </summary>
        public HartCommand()
        {
            Request = new HartCommandRequest();
            Response = new HartCommandResponse();
        }
        
        /// <summary>
        /// Each argument must be non-null. The as-casts below give null rather than throwing when
        /// the source lacks the HART types. Number comes from Convert.ToInt32 on the tag's string,
        /// so a non-numeric value throws FormatException and a null one gives 0.
        /// </summary>
        public HartCommand(IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel)
        {
            Guard.ArgumentNotNull(dataSource, "dataSource");
            Guard.ArgumentNotNull(tag, "tag");
            Guard.ArgumentNotNull(config, "config");
            Guard.ArgumentNotNull(channel, "channel");

            Channel = channel;

            Request = new HartCommandRequest();
            Response = new HartCommandResponse();
            Configuration = config;
            DataSource = dataSource as IHartDataSource;
            ax = dataSource as HartDataSource;
            _tag = tag;

            // The configuration turns the tag's frame-type string into the HartFrameType that Pack
            // uses.
            _frameType = Configuration.GetFrameType(_tag.FrameType);
            _number = Convert.ToInt32(_tag.Number);
            _name = _tag.Name;
        }

        /// <summary>
        /// A command overrides the operations it supports; the others throw, as read-only and
        /// write-only commands do.
        /// </summary>
        public virtual StatusCode Read(OperationContext context,
            ItemCollection itemsToRead,
            out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfo) => throw new NotSupportedException();
       
        public virtual StatusCode Write(OperationContext context,
            ItemValueCollection itemsToWrite,
            out ItemResultCollection results,
            out DiagnosticInfoCollection diagnosticInfo) => throw new NotSupportedException();

        public virtual StatusCode Write(OperationContext context,
            ItemValue itemToWrite,
            out ItemResult result,
            out DiagnosticInfo diagnosticInfo) => throw new NotSupportedException();

        /// <summary>
        /// Return the parameters that this read will return
        /// </summary>
        /// <returns></returns>
        protected HartParameterCollection GetReadParameterCollection()
        {
            // Each call builds new HartParameter objects from the tag's Reply list, in order and
            // without values; ExtendedReply tags are not included. This order decides the byte
            // offsets that Unpack assigns.
            HartParameterCollection paramCollection = new HartParameterCollection();

            foreach (HartParameterTag parameter in _tag.Reply)
            {
                HartParameter param = new HartParameter(parameter.Name,
                    parameter.Length, parameter.DataType);

                paramCollection.Add(param);
            }

            return paramCollection;
        }

        /// <summary>
        /// Return the parameters that we will need to write
        /// </summary>
        /// <returns></returns>
        protected HartParameterCollection GetWriteParameterCollection()
        {
            // Like the reply version, but built from _tag.Request and carrying each tag's
            // configured Value, which Pack later serialises; ExtendedRequest tags are not
            // included.
            HartParameterCollection paramCollection = new HartParameterCollection();

            foreach (HartParameterTag parameter in _tag.Request)
            {
                HartParameter param = new HartParameter(parameter.Name,
                    parameter.Length, parameter.DataType, parameter.Value);

                paramCollection.Add(param);
            }

            return paramCollection;
        }

        #region Helpers

        /// <summary>
        /// Blocks the calling thread by polling the query result every 10 ms with no time limit, so
        /// it returns only once the channel marks the query completed.
        /// </summary>
        public StatusCode ExecuteCommand()
        {
            StatusCode status = StatusCode.Good;

            byte[] cmdBfr = Pack();

            ChannelQuery channelQuery = new ChannelQuery();
            channelQuery.Data = cmdBfr;

            AsyncQueryResult aar = Channel.ExecuteQuery(channelQuery, MAX_RETRY, IOPriority.Medium) as AsyncQueryResult;
            while (aar.IsCompleted == false)
            {
                Thread.Sleep(10);
            }
                        
            // A completed query with no data counts as a lost connection. Otherwise Connected is
            // recorded, even when Unpack returns a bad status.
            if (aar.Response.Data == null)
            {
                DataSource.SetCommunicationStatus(ConnectionStatus.NotConnected);

                status.Code = StatusCodes.BadNotConnected;
                return status;
            }

            status = Unpack(aar.Response.Data);

            DataSource.SetCommunicationStatus(ConnectionStatus.Connected);

            return status;
        }

        #endregion

        /// <summary>
        /// Unpack the response into a value collection
        /// </summary>
        /// <param name="commandBuffer"></param>
        /// <returns></returns>
        public StatusCode Unpack(byte[] commandBuffer)
        {
            // Of the frame's data bytes, index 0 is read as the response code, index 1 as the
            // device status, and the rest as parameter values in Response.Parameters order.
            Guard.CollectionNotNullOrEmpty(commandBuffer, "commandBuffer");

            StatusCode status = StatusCode.Good;

            HartFrame resFrame = new HartFrame();
            resFrame.Unpack(commandBuffer);

            byte[] data = resFrame.Data;

            // Returns before any field or the device-fault item changes when there is nothing to
            // decode into.
            if ((Response == null) || (Response.Parameters == null))
            {
                status.Code = 0x809B0000;
                return status;
            }
            
            int startindex = 2;

            // Fewer than two bytes means there is no status pair, so nothing else is read.
            if (data == null || data.Length < 2)
            {
                status.Code = 0x809D0000;
                return status;
            }

            // Only logs. A code other than the two accepted by IsResponseStatusGood does not by
            // itself change the returned status.
            if (!IsResponseStatusGood(data[0]))
            {
                log.Error(string.Format("Bad Response Code {0} Device status {1} Command {2}",data[0],data[1],Number));
            }

            // get the corresponding HART response code for a given byte.
            HartCommandErrorDefinition result;
            // A nonzero response code makes the status Bad only if the tag's CommandStatus table
            // has an entry for it, and the entry's ErrorMessageID becomes the message. An unlisted
            // nonzero code leaves the status Good, and zero is never looked up.
            if ((data[0] != 0) &&
                 _tag.CommandStatus.TryGetValue((int)data[0], out result))
            {
                status.Code = StatusCodes.Bad;
                status.Message = result.ErrorMessageID;
            }

            // update the DeviceFault status
            DataItemDefinition deviceFaultStatus = Configuration.GetDataItemDefinition("DeviceFaultStatus");
            if (deviceFaultStatus != null)
            {
                // The top bit (0x80) of the device status byte sets the DeviceFaultStatus item to
                // "1", otherwise "0"; the step is skipped when the configuration has no such
                // definition.
                if ((data[1] & 128) == 128)
                {
                    deviceFaultStatus.Value = "1";
                }
                else
                {
                    deviceFaultStatus.Value = "0";
                }
            }

            CommandResponseStatusCode = data[0];
            CommandDeviceStatusCode = data[1];

            // Parameters take consecutive slices. Example: lengths 4 and 1 need at least 6 and
            // then 7 data bytes; the first reads data[2..5] and the second data[6]. If a slice
            // runs past the end, the method returns at once, with earlier parameters already
            // unpacked and later ones untouched.
            foreach (HartParameter parameter in Response.Parameters)
            {
                try
                {
                    byte[] byteValues = new byte[parameter.Length];

                    if (data.Length < (parameter.Length + startindex))
                    {
                        status.Code = 0x80B10000;
                        return status;
                    }

                    Array.Copy(data, startindex, byteValues, 0, parameter.Length);
                    startindex += parameter.Length;

                    // Pass the byte values into the parameter and let it 
                    // figure out what it should do with those bytes
                    parameter.Unpack(byteValues);
                }
                catch (Exception e)
                {
                    // The loop goes on with the next parameter. If parameter.Unpack threw,
                    // startindex has already moved past that parameter's bytes.
                    log.Error("Error while parsing data",e);
                }
            }
            return status;
        }

        /// <summary>
        /// Package up our command for sending
        /// </summary>
        /// <returns></returns>
        public byte[] Pack()
        {
            // The buffer size is the sum of the request parameter lengths. Each parameter's packed
            // bytes are copied at the running offset, exactly Length bytes each. Example: lengths
            // 1 and 2 give a 3-byte buffer, with the second parameter written at offset 1.
            int requestLength = 0;

            foreach (HartParameter parameter in Request.Parameters)
            {
                requestLength += parameter.Length;
            }

            //build a rq buffer
            byte[] buffer = new byte[requestLength];

            int nextStart = 0;

            foreach (HartParameter parameter in Request.Parameters)
            {
                // An Int16 value above 32767 throws ArgumentOutOfRangeException and no frame is
                // built. Convert.ToUInt32 throws on a negative value.
                if(parameter.DataType == "Int16")
                {
                    UInt32 checkVal = Convert.ToUInt32(parameter.Value);
                    if(checkVal > Int16.MaxValue)
                    {
                        throw new ArgumentOutOfRangeException(parameter.Name, "Int16 parameter value is out of range.");
                    }
                }
                // Array.Copy throws if parameter.Pack() returns fewer than Length bytes; any extra
                // bytes are dropped.
                Array.Copy(parameter.Pack(), 0, buffer, nextStart, parameter.Length);
                nextStart += parameter.Length;
            }

            HartFrame txFrame = new HartFrame();
            txFrame.Command = (byte)_number;

            txFrame.FrameType = _frameType;

            // Short frames address the device by polling address. Long frames use the device type
            // code and manufacturer ID, plus the device ID when the identity holds a non-null
            // HartDeviceID.
            if (_frameType == HartFrameType.Short)
            {
                txFrame.Delimiter = HartDelimiter.MasterToSlave;
                txFrame.PollingAddress = (byte)DataSource.Address;
            }
            else
            {
                txFrame.Delimiter = HartDelimiter.MasterToSlaveLong;
                // A device type code of 361 is sent as 36; any other code is cast to byte as is.
                txFrame.DeviceTypeCode = (byte)(DataSource.Identity.DeviceTypeCode == 361 ? 36 : DataSource.Identity.DeviceTypeCode);
                txFrame.ManufactureID = (byte)DataSource.Identity.VendorCode;

                object id;

                if (DataSource.Identity.TryGetValue("HartDeviceID", out id) && id != null)
                {
                    txFrame.DeviceID = Convert.ToInt64(id);
                }

            }

            // MasterType comes from ax, so Pack needs the data source to be a HartDataSource. The
            // value is passed again to the frame's Pack.
            txFrame.MasterType = ax.MasterType;

            txFrame.Data = buffer;

            return txFrame.Pack(ax.MasterType);
        }

        /// <summary>
        /// True only for ERR_NONE and ERR_INVALID_SELECTION; Unpack uses it only to decide whether
        /// to log.
        /// </summary>
        private bool IsResponseStatusGood(byte response)
        {
            Guard.ArgumentNotNull(response,"response");
            
            bool result = false;

            if (CommErrorCode.ERR_NONE == response || 
                CommErrorCode.ERR_INVALID_SELECTION == response)
                result = true;
            

            return result;
        }

        /// <summary>
        /// Wraps one item in a collection and calls the collection Read, so it works only where a
        /// subclass overrides that overload; otherwise NotSupportedException propagates.
        /// resultValue and diagnosticInfo stay null when the collection results are null or empty.
        /// </summary>
        public virtual StatusCode Read(OperationContext context,             
            Item itemToRead, out ItemValueResult resultValue,            
            out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToRead, "itemToRead");

            resultValue = null;
            diagnosticInfo = null;

            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(itemToRead);
            ItemValueResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfoList = null;

            StatusCode status = Read(context, itemsToRead, out results,out diagnosticInfoList);

            if (results != null && results.Count > 0)
            {
                resultValue = results[0];
            }

            if (diagnosticInfoList != null && diagnosticInfoList.Count > 0)
            {
                diagnosticInfo = diagnosticInfoList[0];
            }

            return status;
        }
    }

    /// <summary>
    /// Keyed by command Name; adding a second command with the same name throws ArgumentException.
    /// </summary>
    public class HartCommandCollection : KeyedCollection<string, HartCommand>
    {
        protected override string GetKeyForItem(HartCommand item)
        {
            return item.Name;
        }
    }
}
