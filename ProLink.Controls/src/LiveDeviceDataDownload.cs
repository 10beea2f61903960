/*
 * Reads current values from a connected device and turns them into result items for an upload or
 * download. Each requested name is looked up in the device's data item section. Indexed items are
 * read at once, with one device read per index position. Plain items are gathered and fetched in a
 * single batch read afterwards, so indexed results come first in the output. Batch values are then
 * post-processed: password items are encrypted, the SSID is trimmed, Modbus addresses are
 * reattached, and curve and sensor markers are cut from names. The second Read overload follows
 * the same path but passes a device address, and its post-processing leaves WiFi values as read.
 */
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace ProLink.Controls
{
    public class LiveDeviceDataDownload : IDeviceDataDownload
    {
        /// <summary>
        /// The device that every read and index write goes through; the Device property can replace
        /// it after construction.
        /// </summary>
        private ClientNDDADevice _device;
        private readonly FileToDeviceUploadHelpers _fileToDeviceUploadHelpers;

        #region IDeviceDataDownload members

        /// <summary>
        /// Taken once in the constructor from the first device's configuration. Assigning Device
        /// later does not refresh it, so name lookups keep using that configuration.
        /// </summary>
        private readonly IConfigurationElement _dataItemSection;

        public ClientNDDADevice Device
        {
            get
            {
                return _device;
            }
            set
            {
                _device = value;
            }
        }

        /// <summary>
        /// The device must carry an NDDA configuration, since its data item section is fetched here
        /// and every Read resolves names against it.
        /// </summary>
        public LiveDeviceDataDownload(ClientNDDADevice device)
        {
            _device = device;

            _dataItemSection = _device.NDDADeviceConfiguration.GetElement("dataItemSection");
        }

        /// <summary>
        /// Names that the data item section does not define are dropped without a result or error.
        /// Indexed items whose index type is neither Linear nor Matrix are skipped.
        /// </summary>
        public StatusCode Read(UploadDownloadItemCollection itemsToRead, out UploadDownloadResultItemCollection result,
                               out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            result = new UploadDownloadResultItemCollection();
            var itemstoreadOfLive = new ItemCollection();               
            // Keyed by requested name so each batch result can get its Modbus address back; Add
            // throws ArgumentException if the same plain name is requested twice.
            var itemsToModbusMapping = new Dictionary<string, string>();
            foreach (UploadDownloadItem item in itemsToRead)
            {
                var dataItemDefinition = _dataItemSection.GetElement(item.ItemName) as DataItemDefinition;
                if (dataItemDefinition != null)
                {
                    if (dataItemDefinition.IsIndexed)
                    {
                        if (dataItemDefinition.IndexType == "Linear")
                        {
                            LinearIndexRead(dataItemDefinition, ref result);
                        }
                        else if (dataItemDefinition.IndexType == "Matrix")
                        {
                            MatrixIndexRead(dataItemDefinition, ref result);
                        }
                    }
                    else
                    {
                        var itemToRead = new Item(item.ItemName);
                        itemstoreadOfLive.Add(itemToRead);
                        itemsToModbusMapping.Add(item.ItemName, item.Modbus);
                    }
                }
            }

            #region Normal items
            
            ItemValueResultCollection values;
            // Only this batch call's status is returned; the index reads above add results but
            // never change it.
            StatusCode status = _device.Read(new OperationContext(), itemstoreadOfLive, out values,out diagnosticInfoCollection);
            foreach (var itemValueResult in values)
            {
                // For these password items the result carries the encrypted text rather than what
                // the device returned; null values pass through unchanged.
                if (itemValueResult.Name == "AdminPwd" || itemValueResult.Name == "OperatorPwd"
                    || itemValueResult.Name == "WiFi_PreSharedKey" || itemValueResult.Name == "OfflineDisplayMenuPassword" || itemValueResult.Name == "ConstantBatchModePassword")
                {
                    if (itemValueResult.Value != null)
                    {
                        itemValueResult.Value =
                            EncryptionDecryption.Encrypt(itemValueResult.Value.ToString(), "");
                    }

                }
                if (itemValueResult.Name == "WiFi_SSID")
                {
                    if (itemValueResult.Value != null)
                    {
                        // Trailing padding is removed, so a value such as "Lab   " becomes "Lab".
                        string str = itemValueResult.Value.ToString().TrimEnd();
                        itemValueResult.Value =str;
                    }
                }
                var result1 = new UploadDownloadResultItem(itemValueResult.Name, itemValueResult.Value, itemValueResult.StatusCode);
                string modbus;
                // The lookup uses the full name as returned, before any marker is cut off below;
                // names outside the mapping keep the result's default Modbus value.
                if (itemsToModbusMapping.TryGetValue(itemValueResult.Name.ToString(), out modbus)) result1.Modbus = modbus;
                if (itemValueResult.Name.Contains("//*CurveNumber"))
                {
                    var items = itemValueResult.Name.Split (new string []{"//*CurveNumber"}, System.StringSplitOptions.RemoveEmptyEntries);
                    // The entry takes the name without its curve marker and number, which the
                    // transfer adds back for the current curve.
                    result1.ItemName = items[0];
                }
                // A name such as TempSensorIndexNumber2 splits into Temp and 2, and the entry
                // keeps only Temp.
                if(itemValueResult.Name.Contains("SensorIndexNumber"))
                {
                    var items = itemValueResult.Name.Split(new string[] { "SensorIndexNumber" }, System.StringSplitOptions.RemoveEmptyEntries);
                    result1.ItemName = items[0];
                }
                result.Add(result1);
            }
            #endregion
            return status;
        }

        /// <summary>
        /// Walks a two-dimensional table on the device. The row index is written once per row and
        /// the column index once per cell, and only then is the item read, so each read returns the
        /// cell just selected. Both upper bounds are exclusive: rows 0 to 2 and columns 0 to 3 give
        /// 2 × 3 = 6 entries. Each entry is named by appending row and column to the item name, so
        /// X with row 1 and column 2 becomes X12, and it lists both index variables with their
        /// values.
        /// </summary>
        private void MatrixIndexRead(DataItemDefinition dataItem, ref UploadDownloadResultItemCollection result)
        {
            for (int rowIndex = dataItem.RowMinIndex; rowIndex < dataItem.RowMaxIndex; rowIndex++)
            {
                _device.Write(dataItem.RowIndexVariable, rowIndex);
                for (int colIndex = dataItem.ColMinIndex; colIndex < dataItem.ColMaxIndex; colIndex++)
                {
                    _device.Write(dataItem.ColIndexVariable, colIndex);
                    object value = null;
                    _device.Read(dataItem.Name, out value);
                    var result1 = new UploadDownloadResultItem(dataItem.Name + rowIndex + colIndex, value);
                    result1.IndexItemList.Add(new IndexedItem(dataItem.RowIndexVariable, rowIndex));
                    result1.IndexItemList.Add(new IndexedItem(dataItem.ColIndexVariable, colIndex));
                    result1.IndexType = IndexType.Matrix;
                    result1.IndexItemName = dataItem.Name;
                    result1.IsIndexed = true;
                    result.Add(result1);
                }
            }
        }

        /// <summary>
        /// Same pattern in one dimension: write the row index, then read, once per row from
        /// RowMinIndex up to but not including RowMaxIndex. A minimum of 0 and a maximum of 3 yield
        /// X0, X1 and X2; with the maximum not above the minimum nothing is read.
        /// </summary>
        private void LinearIndexRead(DataItemDefinition dataItem, ref UploadDownloadResultItemCollection itemCollection)
        {
            for (int rowIndex = dataItem.RowMinIndex; rowIndex < dataItem.RowMaxIndex; rowIndex++)
            {
                _device.Write(dataItem.RowIndexVariable, rowIndex);
                object value = null;
                _device.Read(dataItem.Name, out value);
                var result1 = new UploadDownloadResultItem(dataItem.Name + rowIndex, value);
                result1.IndexItemList.Add(new IndexedItem(dataItem.RowIndexVariable, rowIndex));
                result1.IndexType = IndexType.Linear;
                result1.IndexItemName = dataItem.Name;
                result1.IsIndexed = true;
                itemCollection.Add(result1);
            }
        }

        /// <summary>
        /// Same flow as the other Read overload, except that the batch read goes to the given
        /// address. Its post-processing encrypts four password names only and leaves the WiFi key
        /// and SSID as the device sent them.
        /// </summary>
        public StatusCode Read(UploadDownloadItemCollection itemsToRead, out UploadDownloadResultItemCollection result,
                               out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            result = new UploadDownloadResultItemCollection();
            var itemstoreadOfLive = new ItemCollection();               
            var itemsToModbusMapping = new Dictionary<string, string>();
            foreach (UploadDownloadItem item in itemsToRead)
            {
                var dataItemDefinition = _dataItemSection.GetElement(item.ItemName) as DataItemDefinition;
                if (dataItemDefinition != null)
                {
                    if (dataItemDefinition.IsIndexed)
                    {
                        if (dataItemDefinition.IndexType == "Linear")
                        {
                            LinearIndexRead(dataItemDefinition, ref result);
                        }
                        else if (dataItemDefinition.IndexType == "Matrix")
                        {
                            MatrixIndexRead(dataItemDefinition, ref result);
                        }
                    }
                    else
                    {
                        var itemToRead = new Item(item.ItemName);
                        itemstoreadOfLive.Add(itemToRead);
                        itemsToModbusMapping.Add(item.ItemName, item.Modbus);
                    }
                }
            }           

            #region Normal items

            ItemValueResultCollection values;
            StatusCode status = _device.Read(new OperationContext(), itemstoreadOfLive, out values, out diagnosticInfoCollection , address);
            foreach (var itemValueResult in values)
            {
                if (itemValueResult.Name == "AdminPwd" || itemValueResult.Name == "OperatorPwd"
                    || itemValueResult.Name == "OfflineDisplayMenuPassword" || itemValueResult.Name == "ConstantBatchModePassword")
                {
                    if (itemValueResult.Value != null)
                    {
                        itemValueResult.Value =
                            EncryptionDecryption.Encrypt(itemValueResult.Value.ToString(), "");
                    }

                }
                
                var result1 = new UploadDownloadResultItem(itemValueResult.Name, itemValueResult.Value, itemValueResult.StatusCode);
                string modbus;
                if (itemsToModbusMapping.TryGetValue(itemValueResult.Name.ToString(), out modbus)) result1.Modbus = modbus;          
                
                // Curve and sensor markers are cut from the result name here just as in the other
                // overload, after the Modbus lookup has used the full name.
                if (itemValueResult.Name.Contains("//*CurveNumber"))
                {
                    var items = itemValueResult.Name.Split(new string[] { "//*CurveNumber" }, System.StringSplitOptions.RemoveEmptyEntries);
                    result1.ItemName = items[0];
                }

                if (itemValueResult.Name.Contains("SensorIndexNumber"))
                {
                    var items = itemValueResult.Name.Split(new string[] { "SensorIndexNumber" }, System.StringSplitOptions.RemoveEmptyEntries);
                    result1.ItemName = items[0];
                }
                    result.Add(result1);
               
            }
            #endregion

            return status;
        }
    
        /// <summary>The number of items the device's data item section defines.</summary>
        public int GetTotalItemToCollect()
        {
            // A missing section counts as zero items rather than failing.
            return _dataItemSection == null ? 0 : _dataItemSection.GetElementCount();
        }

        #endregion
    }
}
