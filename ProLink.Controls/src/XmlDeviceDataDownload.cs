/*
 * Builds upload result items from values held in a loaded configuration file instead of reading
 * them from the device. For each requested name it strips curve and sensor markers, writing the
 * curve or sensor selector to the device when the wanted one differs from the current one. It then
 * looks the name up in the file's data value section. A plain value is converted to the device's
 * native type, possibly replaced by a value from the helper's curve, alert severity or sensor
 * lists. Indexed entries expand through AddIndexValueItem into one result per stored index
 * definition. Requested items are changed in place as they are processed.
 */
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
namespace ProLink.Controls
{
    public class XmlDeviceDataDownload : IDeviceDataDownload
    {
        /// <summary>
        /// Supplies the loaded file's configuration and the override lists; both Read overloads and
        /// GetTotalItemToCollect dereference it, so it must not be null.
        /// </summary>
        private readonly FileToDeviceUploadHelpers _fileToDeviceUploadHelpers;
        private IResourceProvider _ResourceProvider { get; set; }
        private readonly bool IsStopwrite;

        /// <summary>
        /// Constructor for Loading data from xml to device 
        /// </summary>

        public XmlDeviceDataDownload(ClientNDDADevice device, IResourceProvider resourceProvider, FileToDeviceUploadHelpers fileHelper)
        {
            _fileToDeviceUploadHelpers = fileHelper;
            Device = device;
            _ResourceProvider = resourceProvider;
        }

        #region IDeviceDataDownload members

        /// <summary>
        /// The request items are processed in order, and their curve and sensor selectors are
        /// written to the device as each one is reached.
        /// </summary>
        public StatusCode Read(UploadDownloadItemCollection itemsToRead, out UploadDownloadResultItemCollection result, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            result = new UploadDownloadResultItemCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            // Nothing below changes this, so a finished pass reports Good even when items were
            // skipped because the section or the name was missing.
            var statusCode = StatusCode.Good;
            if (IsStopwrite)
            {
                return StatusCode.Bad;
            }

            foreach (var item in itemsToRead)
            {
                // Fetched again for every item; when the file has no data value section the item
                // is skipped without a result.
                Section dataValueSection = _fileToDeviceUploadHelpers.Configuration.GetSection("dataValueSection");
                bool isCurveNumber = false;
                bool isAlertSeverity = false;
                bool writtenStatus = false;
                if (dataValueSection != null)
                {
                    if (item.ItemName.Contains("//*CurveNumber"))
                    {                        
                        var items = item.ItemName.Split(new string[] { "//*CurveNumber" }, System.StringSplitOptions.RemoveEmptyEntries);
                        var targetCurveNumber = System.Convert.ToUInt16(items[1]);
                        var currentCurveNumber = Device.ReadValue<ushort>("CurveConfigurationIndex");
                        item.CurveIndex = items[1];
                        // The device is switched only when its current curve differs, so
                        // consecutive items on the same curve cause a single write.
                        if (currentCurveNumber != targetCurveNumber)
                        {
                            Device.Write("CurveConfigurationIndex", targetCurveNumber);
                        }
                        item.ItemName = items[0];
                        isCurveNumber = true;
                    }

                    if (item.ItemName.Contains("SensorIndexNumber"))
                    {
                        var items = item.ItemName.Split(new string[] { "SensorIndexNumber" }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (items.Length > 1)
                        {
                            item.SensorIndex = items[1];
                            // The sensor selector is written only when the device reports a sensor
                            // index that differs from the wanted one; with no reported index
                            // nothing is written.
                            if (Device.Identity.sensorIndex != null && Device.Identity.sensorIndex!=items[1])
                            {
                                Device.Write("SensorIndexSP", items[1]);
                            }

                            item.ItemName = items[0];
                        }
                        // Set even when no number followed the marker, so the name is rebuilt with
                        // the sensor marker further down.
                        writtenStatus = true;
                    }

                    // Checked after the markers are removed, so the base name decides whether
                    // alert severity overrides apply.
                    if (item.ItemName.Contains("_Severity"))
                    {
                        isAlertSeverity = true;
                    }
                    
                    var itemValueDefinition = GetitemValueDefinition(dataValueSection, item.ItemName);

                    if (itemValueDefinition == null)
                    {
                        // With no direct definition, the name is treated as an indexed item. Every
                        // stored child whose IndexItemName matches is collected, and each index
                        // definition among them becomes its own result.
                        var indexItemDetails = dataValueSection.Children.Where(p => (p as ItemValueDefinition).IndexItemName == item.ItemName).ToList();
                        if (indexItemDetails != null)
                        {
                            foreach (var indexItem in indexItemDetails.OfType<IndexItemDefintion>())
                            {
                                AddIndexValueItem(indexItem, ref result);
                            }
                        }
                    }
                    else if (((ConfigurationElement)itemValueDefinition).TypeOf == "ItemValue")
                    {
                        object valueObject = null;
                        // A copy of the file's value, so the values set below do not change the
                        // loaded configuration that later items of the same name read.
                        var valueToWrite = new ItemValueDefinition { Value = itemValueDefinition.Value };
                        // Looked up by the base name before markers are added back, so the native
                        // type comes from the plain item.
                        var dataItemDefinition = Device.GetDataItemDefinition(item.ItemName);
                        // Overrides apply in the order curve, severity, sensor, so when more than
                        // one list holds the name the later one wins.
                        if (isCurveNumber)
                        {
                            // The helper builds the curve-specific name from the base name and the
                            // curve index; that name keys _cmItemsList and becomes the result's
                            // name.
                            item.ItemName = _fileToDeviceUploadHelpers.AddOrDeleteCurveNumber(item.ItemName, true, false, System.Convert.ToUInt16(item.CurveIndex));
                            if (_fileToDeviceUploadHelpers._cmItemsList.ContainsKey(item.ItemName))
                            {
                                valueToWrite.Value = _fileToDeviceUploadHelpers._cmItemsList[item.ItemName];
                            }
                        }
                        if (isAlertSeverity && _fileToDeviceUploadHelpers.AlertSeverityItemsList.ContainsKey(item.ItemName))
                        {
                            valueToWrite.Value = _fileToDeviceUploadHelpers.AlertSeverityItemsList[item.ItemName];
                        }
                        if (writtenStatus)
                        {
                            // The marker comes back, so Temp with sensor index 2 gives
                            // TempSensorIndexNumber2, which keys the sensor list and names the
                            // result.
                            item.ItemName = item.ItemName + "SensorIndexNumber" + item.SensorIndex;
                            if (_fileToDeviceUploadHelpers.SensorIndexItemsList.ContainsKey(item.ItemName))
                            {
                                valueToWrite.Value = _fileToDeviceUploadHelpers.SensorIndexItemsList[item.ItemName];
                            }
                        }
                        // The file's text is converted to the data type the device defines for
                        // this item.
                        LanguageNeutralConvertor.ConvertValueToNativeType(dataItemDefinition.DataType, valueToWrite.Value,out valueObject);

                            // The result also carries the curve, alert and sensor indexes copied
                            // from the request item.
                            var result1 = new UploadDownloadResultItem(item.ItemName, valueObject, item.CurveIndex, item.AlertIndex, item.SensorIndex);
                            result.Add(result1);
                    }
                    else AddIndexValueItem(itemValueDefinition as IndexItemDefintion, ref result);
                }
            }
            return statusCode;
        }

        /// <summary>
        /// Returns null when neither the given name nor its mapped fallback has an
        /// ItemValueDefinition in the section.
        /// </summary>
        private ItemValueDefinition GetitemValueDefinition(ProLink.Core.Configuration.Section section, string itemname)
        {
            ItemValueDefinition itemValueDefinition = null;
            itemValueDefinition = section.GetElement(itemname) as ItemValueDefinition;
            /*There are certain item names without _ (unarderscore )in the file & also in the configuration file both places.
             * But while uploading if device is having datavalue too then it traverses through all the section & doesnt find the datavalue for that item name*
             */
            if (itemValueDefinition == null)
            {
                string str = string.Empty;
                // Only these five names get a second lookup, each without its type suffix, so
                // FinalAssemblyNumber_Int32 falls back to FinalAssemblyNumber. Any other name
                // leaves str empty and skips the second lookup.
                switch (itemname)
                {
                    case "SensorSerialNumber_UINT32":
                        str = "SensorSerialNumber";
                        break;
                    case "700HartDevID_700_Int32":
                        str = "700HartDevID_700";
                        break;
                    case "FinalAssemblyNumber_Int32":
                        str = "FinalAssemblyNumber";
                        break;
                    case "700HartDevID_Int32":
                        str = "700HartDevID";
                        break;
                    case "CoreProcessorFinalAssemblyNumber_Int32":
                        str = "CoreProcessorFinalAssemblyNumber";
                        break;

                }
                if (!string.IsNullOrWhiteSpace(str))
                {
                    itemValueDefinition = section.GetElement(str) as ItemValueDefinition;
                }
            }

            return itemValueDefinition;
        }

        /// <summary>
        /// Builds one indexed result from a stored index definition. The main value is converted
        /// using the device's definition for the same name. Each ItemValueDefinition child becomes
        /// an index variable whose converted value is turned into an int, so a child holding 3
        /// yields that name with 3.
        /// </summary>
        private void AddIndexValueItem(IndexItemDefintion indexItemDefinition, ref UploadDownloadResultItemCollection result)
        {
            object valueObject = null;
            LanguageNeutralConvertor.ConvertValueToNativeType(Device.GetDataItemDefinition(indexItemDefinition.Name), indexItemDefinition.Value, out valueObject);
            var result1 = new UploadDownloadResultItem(indexItemDefinition.Name, valueObject);
            result1.IsIndexed = true;
            // Without an explicit type, an element count of one means Linear and any other count
            // means Matrix. An explicit type other than Linear also gives Matrix.
            if (string.IsNullOrEmpty(indexItemDefinition.IndexType))
            {
                result1.IndexType = indexItemDefinition.GetElementCount() == 1 ? IndexType.Linear : IndexType.Matrix;
            }
            else
            {
                result1.IndexType = indexItemDefinition.IndexType == "Linear" ? IndexType.Linear : IndexType.Matrix;
            }
            result1.IndexItemName = indexItemDefinition.IndexItemName;
            foreach (var indexInfo in indexItemDefinition.Children.OfType<ItemValueDefinition>())
            {
                valueObject = null;
                LanguageNeutralConvertor.ConvertValueToNativeType(Device.GetDataItemDefinition(indexInfo.Name), indexInfo.Value, out valueObject);
                result1.IndexItemList.Add(new IndexedItem(indexInfo.Name, System.Convert.ToInt32(valueObject)));
            }
            result.Add(result1);
        }
        /// <summary>
        /// Follows the first overload with two differences: the sensor base name is held in itemnew
        /// and copied into ItemName only after the severity check, and for sensor items the data
        /// item definition is looked up by itemnew.
        /// </summary>
        public StatusCode Read(UploadDownloadItemCollection itemsToRead, out UploadDownloadResultItemCollection result, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            result = new UploadDownloadResultItemCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            var statusCode = StatusCode.Good;
            if (IsStopwrite)
            {
                return StatusCode.Bad;
            }

            foreach (var item in itemsToRead)
            {
                Section dataValueSection = _fileToDeviceUploadHelpers.Configuration.GetSection("dataValueSection");
                bool isCurveNumber = false;
                bool isAlertSeverity = false;
                bool writtenStatus = false;
                string itemnew = string.Empty;
                if (dataValueSection != null)
                {
                    if (item.ItemName.Contains("//*CurveNumber"))
                    {
                        var items = item.ItemName.Split(new string[] { "//*CurveNumber" }, System.StringSplitOptions.RemoveEmptyEntries);
                            var targetCurveNumber = System.Convert.ToUInt16(items[1]);
                            var currentCurveNumber = Device.ReadValue<ushort>("CurveConfigurationIndex");
                            item.CurveIndex = items[1];
                            if (currentCurveNumber != targetCurveNumber)
                            {
                                Device.Write("CurveConfigurationIndex", targetCurveNumber);
                            }
                            item.ItemName = items[0];
                            isCurveNumber = true;    
                    }
                   
                       if(item.ItemName.Contains("SensorIndexNumber"))
                       {
                        var items = item.ItemName.Split(new string[] { "SensorIndexNumber" }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (items.Length > 1)
                        {
                            item.SensorIndex = items[1];
                            if (Device.Identity.sensorIndex != null && Device.Identity.sensorIndex != items[1])
                            {
                                Device.Write("SensorIndexSP", items[1]);
                            }
                            itemnew = items[0];
                        }
                        writtenStatus = true;
                    }

                    // Here ItemName may still carry the sensor marker, since the base name is
                    // copied in only below.
                    if (item.ItemName.Contains("_Severity"))
                    {
                        isAlertSeverity = true;
                    }

                    if (writtenStatus)
                    {
                        item.ItemName = itemnew;
                    }
                    var itemValueDefinition = GetitemValueDefinition(dataValueSection,item.ItemName);
                    
                    if (itemValueDefinition == null)
                    {
                        var indexItemDetails = dataValueSection.Children.Where(p => (p as ItemValueDefinition).IndexItemName == item.ItemName).ToList();
                        if (indexItemDetails != null)
                        {
                            foreach (var indexItem in indexItemDetails.OfType<IndexItemDefintion>())
                            {
                                AddIndexValueItem(indexItem, ref result);
                            }
                        }
                    }
                    else if (((ConfigurationElement)itemValueDefinition).TypeOf == "ItemValue")
                    {
                        object valueObject = null;
                        var valueToWrite = new ItemValueDefinition { Value = itemValueDefinition.Value };
                        DataItemDefinition dataItemDefinition;
                        if (writtenStatus)
                        {
                            dataItemDefinition = Device.GetDataItemDefinition(itemnew);                       
                        } else
                        {
                            dataItemDefinition = Device.GetDataItemDefinition(item.ItemName);
                        }
                        if (isCurveNumber)
                        {
                            item.ItemName = _fileToDeviceUploadHelpers.AddOrDeleteCurveNumber(item.ItemName, true, false, System.Convert.ToUInt16(item.CurveIndex));
                            if (_fileToDeviceUploadHelpers._cmItemsList.ContainsKey(item.ItemName))
                            {
                                valueToWrite.Value = _fileToDeviceUploadHelpers._cmItemsList[item.ItemName];
                            }
                        }
                        if (isAlertSeverity && _fileToDeviceUploadHelpers.AlertSeverityItemsList.ContainsKey(item.ItemName))
                        {
                            valueToWrite.Value = _fileToDeviceUploadHelpers.AlertSeverityItemsList[item.ItemName];
                        }
                        if (writtenStatus)
                        {
                            // Keeps the sensor marker from being added twice when the name already
                            // carries it.
                            if (!item.ItemName.Contains("SensorIndexNumber"))
                            {
                                item.ItemName = item.ItemName + "SensorIndexNumber" + item.SensorIndex;
                            }
                            if (_fileToDeviceUploadHelpers.SensorIndexItemsList.ContainsKey(item.ItemName))
                            {
                                valueToWrite.Value = _fileToDeviceUploadHelpers.SensorIndexItemsList[item.ItemName];
                            }
                        }
                          
                        LanguageNeutralConvertor.ConvertValueToNativeType(dataItemDefinition.DataType, valueToWrite.Value, out valueObject);
                        var result1 = new UploadDownloadResultItem(item.ItemName, valueObject, item.CurveIndex, item.AlertIndex, item.SensorIndex);
                        result.Add(result1);
                    }
                    else AddIndexValueItem(itemValueDefinition as IndexItemDefintion, ref result);
                }
            }
            return statusCode;
        }

            #endregion

        #region IDeviceDataDownload members

        /// <summary>
        /// Set by the constructor; both Read overloads use it for selector writes, current curve
        /// reads and data item definitions.
        /// </summary>
        public ClientNDDADevice Device {get;set;}

        /// <summary>The number of values the file's data value section holds.</summary>
        public int GetTotalItemToCollect()
        {
            Section dataValueSection = _fileToDeviceUploadHelpers.Configuration.GetSection("dataValueSection");
            // A file without the section counts as zero values.
            return dataValueSection == null ? 0 : dataValueSection.GetElementCount();
        }

        #endregion
    }
}
