/*
 * Declares the client-side contracts for exchanging device data. A subscription holds a named set
 * of items and has a publishing interval and an I/O priority, and it raises
 * DeviceSubscriptionEvent. A data transfer job has start and stop calls and four progress events.
 * Download and upload interfaces read or write UploadDownloadItemCollection batches against a
 * ClientNDDADevice. Each read and write returns a StatusCode and passes per-item results and
 * diagnostics back through out parameters, with an overload that also takes an address.
 */
using System;
using ProLink.Core.Client;

namespace ProLink.Core.Client
{
    public interface IDeviceDataSubscription : IDisposable
    {
        string Name { get; }
        int PublishingInterval { get; set; }
        IOPriority Priority { get; set; }
        bool UpdatedOnce { get; set; }
        bool IsRefereshPublishIntervalAllowed
        {
            get;
            set;
        }
        ItemValueResultCollection ResultCollection { get; }
        void Subscribe();
        void Unsubscribe();
        void AddItem(Item item);
        void AddItems(ItemCollection items);
        void RemoveItem(string itemName);
        bool ContainsItem(string itemName);
        bool IsExpired { get; }
        bool IsActive { get; }

        event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent;
        void Execute();
        void UpdateLastReadTime();
        void RemoveAllItems();
        /// <summary>
        /// Every class already inherits a public ToString from object, so this member is met
        /// without extra code in an implementing class.
        /// </summary>
        string ToString();
        ItemCollection GetItems();
        void RefreshPublishingIntervalRate(int updateInterval);
        void RestorePublishingIntervalRate();

    }

    /// <summary>
    /// Handler type for IDeviceDataSubscription.DeviceSubscriptionEvent; the sender is passed as
    /// object and the details as a SubscriptionEvent.
    /// </summary>
    public delegate void DeviceSubscriptionEventDelegate(object sender, SubscriptionEvent eventArgs);
    public interface IDeviceDataTransfer
    {
        void Start();
        void Stop();
        bool IsInProgress { get; }

        int GetItemsToTransfer();
        event DataTransferStartedDelegate DataTransferStarted;
        event DataTransferStatusDelegate DataTransferStatus;
        event DataTransferCompletedDelegate DataTransferCompleted;
        event DataTransferErrorDelegate DataTransferError;

    }

    public interface IDeviceDataDownload
    {
        StatusCode Read(UploadDownloadItemCollection itemsToRead, out UploadDownloadResultItemCollection result, out DiagnosticInfoCollection diagnosticInfoCollection);
        StatusCode Read(UploadDownloadItemCollection itemsToRead, out UploadDownloadResultItemCollection result, out DiagnosticInfoCollection diagnosticInfoCollection,int address);
        int GetTotalItemToCollect();
        ClientNDDADevice Device { get; set; }
    }

    public interface IDeviceDataUpload
    {
        StatusCode Write(UploadDownloadItemCollection itemsToWrite, out UploadDownloadResultItemCollection result, out DiagnosticInfoCollection diagnosticInfoCollection);
        StatusCode Write(UploadDownloadItemCollection itemsToWrite, out UploadDownloadResultItemCollection result, out DiagnosticInfoCollection diagnosticInfoCollection,int address);
        ClientNDDADevice Device { get; set; }
    }
}
