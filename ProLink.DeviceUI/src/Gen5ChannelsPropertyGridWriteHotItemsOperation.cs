namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;

    /// <summary>
    /// Write hot items Operation for Gen5 channels property grid
    /// of Gen-5 transmitter
    /// </summary>
    public class Gen5ChannelsPropertyGridWriteHotItemsOperation : WriteHotItemsOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Gen5ChannelsPropertyGridWriteHotItemsOperation"/> class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device data configuration.</param>
        public Gen5ChannelsPropertyGridWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #region ISequenceOperation Members
        /// <summary>
        /// Writes the hot items to the device
        /// </summary>
        /// <returns>True on success, otherwise False</returns>
        public override bool Execute()
        {
            // Hot items are read before the count check, so the collection is assumed to be
            // non-null here.
            ItemValueCollection hotItems = _DeviceWidget.GetHotItems();
            
            var dataItemMAOFO = _DeviceWidget.GetItem("OutputChannelCTypeAssignment");

            var dataItemMADO = _DeviceWidget.GetItem("OutputChannelDTypeAssignment");

            // Without pending edits, the operation returns true without prompting or writing.
            if (hotItems.Count == 0)
            {
                return true;
            }
            
            if (!DeathByStupidity())
            {
                return false;
            }                

            // The actual write is done by the base WriteHotItemsOperation.
            return base.Execute();
        }

        #endregion
    }
}
