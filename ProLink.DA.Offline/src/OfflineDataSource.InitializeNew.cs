// Written for the build: the members that the other pieces and IDataSource call and that none of the seven
// OfflineDataSource pieces holds.
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;

namespace ProLink.DA.Offline
{
    public partial class OfflineDataSource
    {
        /// <summary>
        /// Creates the offline device record for MODE New from the identity's connection properties, loads the
        /// device definition and configuration as InitializeExisting does, and writes the defaults that the feature
        /// key and the connection properties give (InitializeParameters).
        /// </summary>
        public bool InitializeNew()
        {
            log.Info("Creating new Database configuration..");
            try
            {
                DeviceInformationDefinition information = DeviceRegistry.Configuration.GetDeviceInformation(
                    Identity.VendorCode.ToString(), Identity.DeviceTypeCode.ToString());
                DateTime now = DateTime.Now;
                OfflineDevice newDevice = new OfflineDevice();
                newDevice.Name = _OfflineIdentity.Name;
                newDevice.UID = Guid.NewGuid().ToString();
                newDevice.DeviceType = Identity.DeviceTypeCode.ToString();
                newDevice.TypeCode = Identity.DeviceTypeCode.ToString();
                newDevice.VendorCode = Identity.VendorCode.ToString();
                newDevice.VendorName = information != null && information.VendorName != null ? information.VendorName : string.Empty;
                newDevice.Version = Identity.SoftwareRevision.ToString();
                newDevice.Address = Identity.Address.ToString();
                newDevice.DeviceTag = ConnectionProperties.GetFailSafeString("Tag_Str8") ?? string.Empty;
                newDevice.Created = now;
                newDevice.Updated = now;
                _ProLinkDB.OfflineDevice.InsertOnSubmit(newDevice);
                _ProLinkDB.SubmitChanges();

                // The generated ID is not copied back (AutoSync.Never), so the stored record is read again; its ID
                // is the one the values are stored under.
                _OfflineDevice = _ProLinkDB.OfflineDevice.Where(device => device.Name == _OfflineIdentity.Name).Single();

                DeviceDefinition = DeviceRegistry.Configuration.GetDeviceDefinition(Identity);
                DeviceConfiguration = new NDDADeviceConfiguration();
                if (DeviceDefinition != null)
                {
                    DeviceConfiguration.Load(DeviceDefinition.SeverDeviceDefinition.ConfigurationPath);
                }
                return InitializeParameters();
            }
            catch (Exception exc)
            {
                log.Error("Creating new database configuration failed", exc);
            }
            return false;
        }

        /// <summary>
        /// Reads one item through the collection Read, as the single-item Write goes through the collection Write.
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(itemToRead, "itemToRead");
            ItemCollection items = new ItemCollection();
            items.Add(itemToRead);
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnostics;
            StatusCode status = Read(context, items, out values, out diagnostics);
            resultValue = values != null && values.Count > 0 ? values[0] : null;
            diagnosticInfo = null;
            return status;
        }
    }
}
