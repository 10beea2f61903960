namespace ProLink.Core
{
    /// <summary>
    /// A network channel wants to enumerate devices users want 
    /// check whether they are already being talked to.
    /// it is used to represent bus on each communication port,serial or Ethernet for
    /// example a serial connection will have one bus associated with it and the possibility
    /// of 5 devices on it . 
    /// A typical network channel in ethernet could have 100 devices talking(communication initiated) on 
    /// this bus.
    /// An ethernet device will have all informtaion about the devices communicating on this bus
    /// and those attached to it.
    /// A serial bus is the base shared object between devices chained together on this bus.The instance of buses will be 
    /// maintined as a list or dictionary instance .
    /// A Ethernet bus communication port is the base shared object between devices chained together on this bus
    /// and is shared with ethernet bus shared on the other ports of the device
    /// </summary>
    /// 
    public class NetworkChannel
    {

        /// <summary>
        /// The collection is created here so that DataSources is never null on a new channel.
        /// Subclasses may replace it through the protected setter.
        /// </summary>
        public NetworkChannel()
        {


            DataSources = new DataSourceCollection();

        }

        public DataSourceCollection DataSources { get; protected set; }


        public bool HasDataSource(string dataSourceID)
        {
            return DataSources.Contains(dataSourceID);
        }

        /// <summary>
        /// Uses the collection indexer directly. When the ID may be absent, check HasDataSource
        /// first.
        /// </summary>
        public IDataSource GetDataSource(string dataSourceID)
        {
            return DataSources[dataSourceID];
        }
    }
}
