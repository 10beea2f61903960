/*
 * Keeps the unit text of a totalizer current in one of two modes, chosen once in the constructor
 * by the IsHart feature. In HART mode a unit code is read from the item named by the HARTUnit
 * element and turned into text through TotalizerUnitCodeHartEnumeration, with code 253 handled by
 * GetSpecialUnit. Otherwise a source code read from the item named by SpecialUnit is mapped
 * through Totalizer4SourceConfigurationEnumeration to a source definition whose Unit names a unit
 * item, and a cached bindable copy of that item supplies the text. Named subscriptions re-run
 * these updates when the codes change, and a third subscription pushes changes of the unit item
 * into the cached copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace ProLink.Core.Client
{
    /// <summary>
    /// This data item returns unit for the corresponding totalizer.
    /// This is connected to item called PLDTotal1SourceConfig, TotalizerSourceMap, PLDInterface-Selects weather it is ModBus or HART.
    /// a subscription is added to the Item called Source.
    /// if the source is not seslected 'NONE' then a subscription looks for unit item on that selected data item.
    /// if subscribed source has unit item, updates the value of unit for that source.
    /// </summary>
    ///
    public class TotalizerUnitDataItem : DataItem
    {
        #region Private members
        /// <summary>
        /// Stays null until an update finds a match, so GetFormatedText can return null.
        /// </summary>
        private string FormattedText;
        private Logger log = LogManager.GetCurrentClassLogger();
        private DataItemDefinition dataItemDef;
        /// <summary>
        /// Together with _NewUnitdataItemName, this records the previous and current unit item
        /// names. GetOrCreateBindableDataItem uses them to drop the previous item from its
        /// subscription when the source changes.
        /// </summary>
        private string _OldUnitdataItemName = string.Empty;
        private string _NewUnitdataItemName = string.Empty;
        private Dictionary<string, DataItem> DataItemDictionary = new Dictionary<string, DataItem>();
        /// <summary>
        /// Last source code seen in non-HART mode, read from the item named by SpecialUnit.
        /// </summary>
        private int TotalizerSourcevalue = 0;
        /// <summary>
        /// Last HART unit code, read from the item named by the HARTUnit element.
        /// </summary>
        private int TotalizerUnitvalue = 0;
        /// <summary>
        /// Current unit item; the TotalizerUnitAssignment handler writes new values into it.
        /// </summary>
        DataItem _UnitdataItem = null;
        #endregion

        #region Constructor

        /// <summary>
        ///  TotalizerUnitDataItem Constructor. Stores the device and resource provider 
        ///  as member objects.
        ///  Subscribe to item called PLDTotal1SourceConfig, PLDInterface.
        ///  subscribes depending on interface ModBus subscribes to TotalizerSourceMap, HART subscribes to HARTUnit item.
        /// </summary>
        public TotalizerUnitDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition, device, stringProvider)
        {
            dataItemDef = dataItemDefinition;

            // HART
            if (device.IsFeatureEnabled("IsHart"))
            {
                // The handler is attached before the HARTUnit element is checked. It therefore
                // stays attached even when that element is missing and no item is subscribed.
                IDeviceDataSubscription DataSubscription = device.GetOrCreateSubscription("TotalizerunitCodeSubscription");
                if (DataSubscription != null && dataItemDef != null)
                {
                    DataSubscription.DeviceSubscriptionEvent += UnitDataSubscription_DeviceSubscriptionEvent;
                    ProLink.Core.Configuration.ElementDefinition tempitem = dataItemDef.GetElement("HARTUnit") as ProLink.Core.Configuration.ElementDefinition;
                    if (tempitem != null)
                    {
                        // Reading once here fills the text before the first subscription event
                        // arrives.
                        TotalizerUnitvalue = device.ReadValue<int>(tempitem.Value);
                        UpdateHARTUnit();
                        // The subscription is found by name and may already hold the item, so the
                        // item is added only if absent.
                        if (!DataSubscription.ContainsItem(tempitem.Value))
                            DataSubscription.AddItem(new Item(tempitem.Value));
                        DataSubscription.Subscribe();
                    }
                }
            }
            else
            {
                IDeviceDataSubscription DataSubscription = device.GetOrCreateSubscription("TotalizerSourceSubscription");
                if (DataSubscription != null)
                {
                    // In this mode SpecialUnit holds the name of the source item, not a unit text.
                    // The value read is the source code that UpdateUnit maps.
                    TotalizerSourcevalue = device.ReadValue<int>(dataItemDef.SpecialUnit);
                    UpdateUnit();
                    DataSubscription.DeviceSubscriptionEvent += DataSubscription_DeviceSubscriptionEvent;
                    if (!DataSubscription.ContainsItem(dataItemDef.SpecialUnit))
                        DataSubscription.AddItem(new Item(dataItemDef.SpecialUnit));
                    DataSubscription.Subscribe();
                }
            }
        }

        #endregion

        #region Event Handlers
        private void UnitDataSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Events without the HARTUnit item are ignored. A value Convert.ToInt16 cannot take is
            // logged, and the previous code and text stay.
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null && dataItemDef != null)
            {
                //HART changes for totalizer reset.
                ProLink.Core.Configuration.ElementDefinition tempitem = dataItemDef.GetElement("HARTUnit") as ProLink.Core.Configuration.ElementDefinition;
                if (tempitem != null && eventArgs.ItemValueResultCollection.Contains(tempitem.Value))
                {
                    ItemValueResult itemValuerResult = eventArgs.ItemValueResultCollection[tempitem.Value];
                    try
                    {
                        TotalizerUnitvalue = Convert.ToInt16(itemValuerResult.Value);
                        UpdateHARTUnit();
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception Captured", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to events carrying the source item. Conversion failures are logged and leave
        /// the previous source code and text.
        /// </summary>
        private void DataSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (dataItemDef != null && eventArgs != null && eventArgs.ItemValueResultCollection != null
                && eventArgs.ItemValueResultCollection.Contains(dataItemDef.SpecialUnit))
            {
                ItemValueResult itemValuerResult = eventArgs.ItemValueResultCollection[dataItemDef.SpecialUnit];
                try
                {
                    TotalizerSourcevalue = Convert.ToInt16(itemValuerResult.Value);
                    UpdateUnit();
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }
        #endregion Event Handlers

        #region Public Overridden Methods

        /// <summary>
        /// Get the formatted Text of the TotalizerUnitDataItem.
        /// Please refer to the summary header of this class file for details.
        ///  </summary>
        /// <returns>The formatted text of the TotalizerUnitDataItem</returns>
        ///
        public override string GetFormatedText()
        {
            return FormattedText;
        }
        #endregion Public Overridden Methods 

        public string OldUnitdataItemName
        {
            get { return _OldUnitdataItemName; }
            set { _OldUnitdataItemName = value; }
        }

        public string NewUnitdataItemName
        {
            get { return _NewUnitdataItemName; }
            set { _NewUnitdataItemName = value; }
        }

        /// <summary>
        /// gets unit in enum format and get defination from configuration.
        /// </summary>      
        private void UpdateUnit()
        {
            // Source code N selects the enumeration entry with value N; that entry's Name is a
            // source data item, and that item's Unit names the unit item. Any null or blank link
            // ends the update and keeps the old text.
            EnumItemDefinition Edef = _Device.NDDADeviceConfiguration.GetEnumeration("Totalizer4SourceConfigurationEnumeration").GetItemMatchingValue(TotalizerSourcevalue);
            if (Edef != null)
            {
                DataItemDefinition dataDef = _Device.GetDataItemDefinition(Edef.Name);
                if (dataDef != null && !string.IsNullOrWhiteSpace(dataDef.Unit))
                {
                    DataItemDefinition unitDef = _Device.GetDataItemDefinition(dataDef.Unit);
                    if (unitDef != null)
                    {
                        // Names shift only when the unit item changes, so repeated updates for the
                        // same source keep the previous name intact.
                        if (unitDef.Name != NewUnitdataItemName)
                        {
                            OldUnitdataItemName = NewUnitdataItemName;
                            NewUnitdataItemName = unitDef.Name;
                        }
                        _UnitdataItem = GetOrCreateBindableDataItem(unitDef.Name);
                        if (_UnitdataItem != null)
                        {
                            if (string.IsNullOrWhiteSpace(_UnitdataItem.Text))
                            {
                                // This local shadows the field of the same name, so the HART code
                                // field is not touched. The unit code is read only when the unit
                                // item has no text yet.
                                int TotalizerUnitvalue = _Device.ReadValue<int>(_UnitdataItem.Name);
                                _UnitdataItem.SetValue(TotalizerUnitvalue);
                            }
                            // The same text goes to the device value, Text and FormattedText, so
                            // all three agree.
                            ForceSetDeviceValue(_UnitdataItem.Text);
                            this.Text = this.FormattedText = _UnitdataItem.Text;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the hart Unit, get enumeration, formates formatted text.
        /// </summary>      
        private void UpdateHARTUnit()
        {
            // Code 253 sets only FormattedText, from GetSpecialUnit; Text and the device value are
            // not updated on this path.
            if (TotalizerUnitvalue == 253)
            {
                FormattedText = GetSpecialUnit();
            }
            else
            {
                EnumerationDefinition EnumDef = _Device.NDDADeviceConfiguration.GetEnumeration("TotalizerUnitCodeHartEnumeration");
                if (EnumDef != null)
                {
                    IEnumerable<EnumItemDefinition> EnumDefFilterList = EnumDef.Children.OfType<EnumItemDefinition>();
                    foreach (EnumItemDefinition item in EnumDefFilterList)
                    {
                        // The first entry whose value converts to the code wins; with no match the
                        // previous text stays.
                        if (Convert.ToInt16(item.Value) == TotalizerUnitvalue)
                        {
                            FormattedText = _Device.ResourceProvider.GetString(item.Label);
                            ForceSetDeviceValue(FormattedText);
                            this.Text = FormattedText;
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// get Special Text for Unit
        /// </summary>      
        private string GetSpecialUnit()
        {
            // Picks a string item by the code read from SpecialUnit. For example, 219 gives
            // SpecialMassTotalOrInventUnit_Str8 and 62 gives SpecialGSVTotalOrInventUnit_Str8. An
            // unlisted code leaves the tag blank and returns an empty string.
            short specialUnit = _Device.ReadValue<short>(dataItemDef.SpecialUnit);
            string sItemTagName = string.Empty;
            string sUnitText = string.Empty;

            switch (specialUnit)
            {
                case 0:
                case 26:
                case 219:
                    sItemTagName = "SpecialMassTotalOrInventUnit_Str8";
                    break;
                case 5:
                case 16:
                case 23:
                case 29:
                    sItemTagName = "SpecialVolumeTotalOrInventUnit_Str8";
                    break;
                case 62:
                    sItemTagName = "SpecialGSVTotalOrInventUnit_Str8";
                    break;
            }
            if (!string.IsNullOrWhiteSpace(sItemTagName))
            {
                sUnitText = _Device.ReadValue<string>(sItemTagName);
            }
            return sUnitText;
        }
        /// <summary>
        /// Besides caching by name, every call rewires the TotalizerUnitAssignment subscription.
        /// The previous unit item is removed and the current one added. The handler is detached
        /// before being attached, so it is never registered twice.
        /// </summary>
        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            DataItem dataItem;
            if (!DataItemDictionary.TryGetValue(dataItemName, out dataItem))
            {
                dataItem = _Device.CreateBindableDataItem(dataItemName);
                DataItemDictionary[dataItemName] = dataItem;
            }
            IDeviceDataSubscription dataSubscription = _Device.GetOrCreateSubscription("TotalizerUnitAssignment");
            if (dataSubscription != null)
            {
                if (!string.IsNullOrWhiteSpace(OldUnitdataItemName) && dataSubscription.ContainsItem(OldUnitdataItemName))
                {
                    dataSubscription.RemoveItem(OldUnitdataItemName);
                }
                if (!dataSubscription.ContainsItem(dataItemName))
                {
                    dataSubscription.AddItem(new Item(dataItemName));
                }
                dataSubscription.DeviceSubscriptionEvent -= DeviceDataSubscription_DeviceSubscriptionEvent;
                dataSubscription.DeviceSubscriptionEvent += DeviceDataSubscription_DeviceSubscriptionEvent;
                dataSubscription.Subscribe();

            }
            return dataItem;
        }
        /// <summary>
        /// Only values of the current unit item are applied, through SetUserValue on the cached
        /// item.
        /// </summary>
        private void DeviceDataSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains(NewUnitdataItemName))
            {
                ItemValueResult itemValuerResult = eventArgs.ItemValueResultCollection[NewUnitdataItemName];
                try
                {
                    int tempint = Convert.ToInt16(itemValuerResult.Value);
                    if (_UnitdataItem != null)
                    {
                        _UnitdataItem.SetUserValue(tempint);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }

        /// <summary>
        /// After disposal dataItemDef is null, so the HART and source handlers, which both check
        /// it, ignore further events.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (DataItemDictionary != null)
                {
                    DataItemDictionary.Clear();
                    DataItemDictionary = null;
                }
                if (dataItemDef != null)
                {
                    dataItemDef.Dispose();
                    dataItemDef = null;
                }
            }
            base.Dispose(isDisposing);
        }
    }
}
