using System;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;



namespace ProLink.Core.Client
{
    /// <summary>
    /// Data item event delegates; all of them use the sender and DataItemEventArgs form, except the
    /// transfer delegates.
    /// </summary>
    public delegate void DataItemValueChangedEventDelegate(object sender, DataItemEventArgs eventArgs);

     public delegate void DataTransferStartedDelegate(EventArgs arg);
    public delegate void DataTransferStatusDelegate(TransferEventArgs transferStatus);
    public delegate void DataTransferCompletedDelegate(EventArgs arg);
    /// <summary>
    /// Handlers receive the exception and a message, so the exception alone need not be formatted
    /// for display.
    /// </summary>
    public delegate void DataTransferErrorDelegate(Exception exp, string errorMsg, EventArgs arg);

    public delegate void DataItemAddedEventDelegate(object sender, DataItemEventArgs eventArgs);

    public delegate void DataItemRemovedEventDelegate(object sender, DataItemEventArgs eventArgs);
    
    public delegate void DataItemVisibleEventDelegate(object sender, DataItemEventArgs eventArgs);

    public delegate void DataItemHiddenEventDelegate(object sender, DataItemEventArgs eventArgs);

    public delegate void DataItemEnabledEventDelegate(object sender, DataItemEventArgs eventArgs);

    public delegate void DataItemDisabledEventDelegate(object sender, DataItemEventArgs eventArgs);
    
    /// <summary>
    /// A value bound between the user interface and a device item.
    /// </summary>
    public interface IDataItem :IDisposable 
    {
        string Name
        {
            get;
        }

        string Text
        {
            get;
        }

        /// <summary>
        /// Stores a value typed by the user; GetWritableValue turns it into what is written to the
        /// device.
        /// </summary>
        void SetUserValue(object value);
        /// <summary>
        /// For the internal use only.This method does not invoke the event PropertyChanged.
        /// </summary>
        /// <param name="itemValueResult"></param>
        void SetDeviceValue(ItemValueResult itemValueResult);

        /// This method will surely set the property without refering to the itemChanged value .
        void ForceSetDeviceValue(ItemValueResult itemValueResult);
        
        object UserValue {get;set;}
        string GetFormatedText();
        /// <summary>
        /// Returns the value (ItemValue) that needs to be written back to the device. This is normally the same value as Value unless
        /// there is a different device format.
        /// </summary>
        /// <returns></returns>
        ItemValue GetWritableValue();

        /// <summary>
        /// The item whose device value fills this data item.
        /// </summary>
        Item GetItemToRead();

        /// <summary>
        /// False for items that do not come from a device.
        /// </summary>
        bool IsDeviceItem { get; }
    }    

}
