/*
 * Shows a device data item's value, unit and label, keeping the Text, UnitText and LabelText
 * properties in step with the main item and with optional separate unit and label items.
 * Initialize binds the main item first, then applies labels, then binds a unit item and an
 * optional label item, because the later steps read the main item. Changes arrive through
 * PropertyChanged handlers; those from the main and precision items are run on the Dispatcher
 * before they update text, status, visibility or the format string. Every unit string goes through
 * SetUnitText, which rewrites it for some device identities, in some cases resolving totalizer
 * units from device configuration through SetBatchUnit and SetBatcherTotal. Dispose detaches the
 * handlers so the bound items stop calling back into the control.
 */
namespace ProLink.Controls
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows.Controls;
    using NLog;
    using Core = ProLink.Core;
    using IValueFormatter = ProLink.Core.IValueFormatter;

    /// <summary>
    /// A control that displays a value bound to a data item, together with its label and unit
    /// </summary>
    public class ProLinkDataControl : ProLinkControl
    {
        /// <summary>
        /// Every catch block in this class logs through this logger and swallows the exception
        /// instead of rethrowing it.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Creates a new instance of the class
        /// </summary>
        public ProLinkDataControl()
        {
        }

       
          public override void Initialize()
        {
           

            // SetDataItem has to run before ApplyLabels and the unit lookup, because both read
            // DataItem. If the main item cannot be created, the unit fallback below becomes empty
            // and no unit item is bound.
            base.Initialize();
            SetDataItem(Definition.DataItem);
            ApplyLabels();
            if (Definition.ShowUnit)
            {
                try
                {
                    // Unit source precedence: the control definition's UnitItem wins, then the
                    // main data item's own Unit, then an empty string. For example, an empty
                    // UnitItem and a data item whose Unit is "X" binds the item named "X".
                    var unitItemString = !string.IsNullOrEmpty(Definition.UnitItem) ? Definition.UnitItem :
                   (this.DataItem != null ? DataItem.Definition.Unit : string.Empty);

                    // An empty name binds nothing, so UnitText keeps whatever it held before,
                    // which is null for a new control.
                    if (!string.IsNullOrEmpty(unitItemString))
                    {
                        this.SetUnitDataItem(unitItemString);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while binding the unit is logged and swallowed, so the label item
                    // binding below still runs.
                    log.Error("Failed to set Unit in ProLinkDataControl for the definition" + this.Definition.Name + "Typeof" + this.Definition.TypeOf, ex);
                }
            }
            
            // The label item binding does not depend on ShowUnit and runs whether or not a unit
            // was bound.
            if (!string.IsNullOrEmpty(Definition.LabelItem))
            {
                SetLabelDataItem(Definition.LabelItem);
            }
        }

        protected override void Dispose(bool disposable)
        {
            // Each handler is detached before its reference is dropped. The unit and main items
            // are also disposed, while the precision and label items are only detached and
            // released. base.Dispose runs last, after this class has finished with its own state.
            if (disposable)
            {
                if (UnitDataItem != null)
                {
                    UnitDataItem.PropertyChanged -= _UnitDataItem_PropertyChanged;
                    UnitDataItem.Dispose();
                    UnitDataItem = null;
                }
              
                // Assigning through the property, not the field, makes the LabelDataItem setter
                // detach _LabelDataItem_PropertyChanged from the old item.
                LabelDataItem = null;

                if (_DynamicPrecisionDataItem != null)
                {
                    _DynamicPrecisionDataItem.PropertyChanged -= DynamicprecisionDataItem_PropertyChanged;
                    _DynamicPrecisionDataItem = null;
                }

                if (_DataItem != null)
                {
                    _DataItem.PropertyChanged -= DataItem_PropertyChanged;
                    _DataItem?.Dispose();
                    _DataItem = null;
                }
            }
            base.Dispose(disposable);
        }
        

        #region UnitText

        private string _UnitText;

        /// <summary>
        /// Get the text for the unit element
        /// </summary>
        public string UnitText
        {
            get { return _UnitText; }
            // The protected setter raises PropertyChanged, so any binding on UnitText refreshes on
            // each assignment, including assignments of the same text.
            protected set
            {
                _UnitText = value;
                OnPropertyChanged("UnitText");
            }
        }

        /// <summary>
        /// Reacts only to "Value" changes of the unit item. It picks a raw string, formats it with
        /// the unit formatter when one exists, and passes the result through SetUnitText so the
        /// device-specific rewrites still apply.
        /// </summary>
        private void _UnitDataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string FormatUnitValue = string.Empty;

            if (e.PropertyName == "Value")
            {

                var item = sender as DataItem;
                if (item != null)
                {


                    // A Special item shows its raw Value.ToString() instead of its Text, so the
                    // unit formatter receives the raw value.
                    bool isSpecial = item.Special;
                    string UnitValue = string.Empty;
                    if (!isSpecial)
                        UnitValue = item.Text;
                    else
                        UnitValue = item.Value.ToString();

                    var formatter = GetUnitFormatter();
                    // Example: with no unit formatter and item Text "kg", the unit shown is "kg".
                    // With Text that is only blanks, an empty string is passed on, whether or not
                    // a formatter exists.
                    if (formatter != null && !string.IsNullOrWhiteSpace(UnitValue))
                    {
                        FormatUnitValue = formatter.Format(UnitValue, "");
                    }
                    else if (!string.IsNullOrWhiteSpace(UnitValue))
                    {
                        FormatUnitValue = UnitValue;
                    }
                    else
                    {
                        FormatUnitValue = "";
                    }
                    SetUnitText(FormatUnitValue);

                }
            }
        }

        /// <summary>The data item that gives the unit for this element</summary>
        public DataItem UnitDataItem
        {
            get { return _UnitDataItem; }
            // The setter only stores the item and notifies. Attaching and detaching the change
            // handler happens in SetUnitDataItem and Dispose.
            protected set
            {
                _UnitDataItem = value;
                OnPropertyChanged("UnitDataItem");
            }
        }

        /// <summary>
        /// Reads DataItem.Definition and Context.Device on every call, so the main data item and
        /// the device context have to be set before any unit text is applied.
        /// </summary>
        public void SetUnitText(string text)
        {
            // For the GasPressure item, when PressureUnitCode reads 6, the incoming text is
            // replaced by the "PSIA" resource. The branches below still decide how that text is
            // stored.
            if (this.DataItem.Definition.Name == "GasPressure" && Context.Device.ReadValue<ushort>("PressureUnitCode") == 6)
            {
                text = Context.Device.ResourceProvider.GetString("PSIA");
            }
              

             // For this vendor and these two device types, the method returns here in every case,
             // so the totalizer mapping below never runs for them.
             if (Context.Device.Identity.VendorCode == 38 && (Context.Device.Identity.DeviceTypeCode == 58 || Context.Device.Identity.DeviceTypeCode == 115))
            {
                // Only these three exact strings are swapped for the "Undefined", "Unitless" and
                // "unknown" resources. Any other text is stored unchanged at the next step.
                if (text == "250" || text == "251" ||  text == "252")
                {
                    switch (text)
                    {
                        case ("250"):
                            UnitText = Context.Device.ResourceProvider.GetString("Undefined");
                            break;

                        case ("251"):
                            UnitText = Context.Device.ResourceProvider.GetString("Unitless");
                            break;

                        case ("252"):
                            UnitText = Context.Device.ResourceProvider.GetString("unknown");
                            break;

                        default:
                            break;
                    };

                    return;
                }
                UnitText = text;
                return;
            }

            // The identity test combines device type codes with minimum software revisions and
            // feature checks, with lower revision thresholds when the device matches simulation or
            // offline. The same condition is repeated in SetUnitDataItem, so the two copies have
            // to change together.
            if ((Context.Device.Identity.DeviceTypeCode == 70 && Context.Device.Identity.SoftwareRevision >= 380) ||
                 (Context.Device.Identity.DeviceTypeCode == 70 && Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Context.Device.Identity.SoftwareRevision >= 38) ||
                (Context.Device.Identity.DeviceTypeCode == 72 && Context.Device.IsFeatureEnabled("IsModbus") && Context.Device.Identity.SoftwareRevision >= 284) ||
                 (Context.Device.Identity.DeviceTypeCode == 72 && Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Context.Device.Identity.SoftwareRevision >= 30) ||
                 (Context.Device.Identity.DeviceTypeCode == 78 || Context.Device.Identity.DeviceTypeCode == 79))
            {
                // Totalizer and inventory configuration items map directly to their source
                // configuration item. Setpoints and contract totals go through SetBatchUnit, which
                // first reads a variable-code item. Today and yesterday totals with the same index
                // share one contract total item.
                switch (DataItem.Definition.Name)
                {
                    case "ConfigTotalizer1":
                        UnitText = this.SetBatcherTotal("Totalizer1SourceConfig", text);
                        break;
                    case "ConfigTotalizer2":
                        UnitText = this.SetBatcherTotal("Totalizer2SourceConfig", text);
                        break;
                    case "ConfigTotalizer3":
                        UnitText = this.SetBatcherTotal("Totalizer3SourceConfig", text);
                        break;
                    case "ConfigTotalizer4":
                        UnitText = this.SetBatcherTotal("Totalizer4SourceConfig", text);
                        break;
                    case "ConfigTotalizer5":
                        UnitText = this.SetBatcherTotal("Totalizer5SourceConfig", text);
                        break;
                    case "ConfigTotalizer6":
                        UnitText = this.SetBatcherTotal("Totalizer6SourceConfig", text);
                        break;
                    case "ConfigTotalizer7":
                        UnitText = this.SetBatcherTotal("Totalizer7SourceConfig", text);
                        break;
                    case "ConfigInventry1":
                        UnitText = this.SetBatcherTotal("Totalizer8InvSourceConfig", text);
                        break;
                    case "ConfigInventry2":
                        UnitText = this.SetBatcherTotal("Totalizer9InvSourceConfig", text);
                        break;
                    case "ConfigInventry3":
                        UnitText = this.SetBatcherTotal("Totalizer10InvSourceConfig", text);
                        break;
                    case "ConfigInventry4":
                        UnitText = this.SetBatcherTotal("Totalizer11InvSourceConfig", text);
                        break;
                    case "ConfigInventry5":
                        UnitText = this.SetBatcherTotal("Totalizer12InvSourceConfig", text);
                        break;
                    case "ConfigInventry6":
                        UnitText = this.SetBatcherTotal("Totalizer13InvSourceConfig", text);
                        break;
                    case "ConfigInventry7":
                        UnitText = this.SetBatcherTotal("Totalizer14InvSourceConfig", text);
                        break;
                    case "Event1Setpoint":
                        UnitText =this.SetBatchUnit("Event1VariableAssignment", text);
                        break;
                    case "Event2Setpoint":
                        UnitText =this.SetBatchUnit("Event2VariableAssignment", text);
                        break;
                    case "ProcessComparatorXSetpointAEvent1":
                    case "ProcessComparatorXSetpointBEvent1":
                        UnitText = this.SetBatchUnit("ProcessComparatorXVarCodeEvent1" , text);
                        break;
                    case "ProcessComparatorXSetpointAEvent2":
                    case "ProcessComparatorXSetpointBEvent2":
                        UnitText = this.SetBatchUnit("ProcessComparatorXVarCodeEvent2", text);
                        break;
                    case "ProcessComparatorXSetpointAEvent3":
                    case "ProcessComparatorXSetpointBEvent3":
                        UnitText = this.SetBatchUnit("ProcessComparatorXVarCodeEvent3", text);
                        break;
                    case "ProcessComparatorXSetpointAEvent4":
                    case "ProcessComparatorXSetpointBEvent4":
                        UnitText = this.SetBatchUnit("ProcessComparatorXVarCodeEvent4", text);
                        break;
                    case "ProcessComparatorXSetpointAEvent5":
                    case "ProcessComparatorXSetpointBEvent5":
                        UnitText = this.SetBatchUnit("ProcessComparatorXVarCodeEvent5", text);
                        break;
                    case "TodayTotal1":
                        UnitText = this.SetBatchUnit("ContractTotal1",  text);
                        break;
                    case "TodayTotal2":
                        UnitText = this.SetBatchUnit("ContractTotal2",  text);
                        break;
                    case "TodayTotal3":
                        UnitText = this.SetBatchUnit("ContractTotal3",  text);
                        break;
                    case "TodayTotal4":
                        UnitText = this.SetBatchUnit("ContractTotal4",  text);
                        break;
                    case "YesterdayTotal1":
                        UnitText = this.SetBatchUnit("ContractTotal1", text);
                        break;
                    case "YesterdayTotal2":
                        UnitText = this.SetBatchUnit("ContractTotal2",  text);
                        break;
                    case "YesterdayTotal3":
                        UnitText = this.SetBatchUnit("ContractTotal3", text);
                        break;
                    case "YesterdayTotal4":
                        UnitText = this.SetBatchUnit("ContractTotal4", text);
                        break;
                    default:
                        // Any other item name in this device group shows the incoming text
                        // unchanged.
                        UnitText = text;
                        break;
                }
             }
            else
            {
                // Simply show what should be the unit text.
                UnitText = text;
            }
        }

        /// <summary>
        /// Reads a code from the named assignment item, maps it to one of fourteen totalizer source
        /// configuration items and lets SetBatcherTotal resolve the unit. For example, reading 6
        /// resolves through Totalizer2SourceConfig. A code with no case returns the incoming text
        /// unchanged.
        /// </summary>
        private string SetBatchUnit( string eventAssignment,  string text)

        {
            var Text = text;

            ushort batchSource = Context.Device.ReadValue<ushort>(eventAssignment);
            if (batchSource.ToString() != null)
            {
                switch (batchSource.ToString())
                {
                    case ("2"):
                        Text = SetBatcherTotal("Totalizer1SourceConfig", text);
                      
                        break;
                    case ("6"):
                        Text = SetBatcherTotal("Totalizer2SourceConfig", text);

                        break;
                    case ("17"):
                        Text = SetBatcherTotal("Totalizer3SourceConfig", text);

                        break;
                    case ("63"):
                        Text = SetBatcherTotal("Totalizer4SourceConfig", text);

                        break;
                    case ("24"):
                        Text = SetBatcherTotal("Totalizer5SourceConfig", text);
                        break;
                    case ("27"):
                        Text = SetBatcherTotal("Totalizer6SourceConfig", text);
                      
                        break;
                    case ("30"):
                        Text = SetBatcherTotal("Totalizer7SourceConfig", text);
                      
                        break;
                    case ("4"):
                        Text = SetBatcherTotal("Totalizer8InvSourceConfig", text);
                       
                        break;
                    case ("7"):
                        Text = SetBatcherTotal("Totalizer9InvSourceConfig", text);
                       
                        break;
                    case ("18"):
                        Text = SetBatcherTotal("Totalizer10InvSourceConfig", text);
                      
                        break;
                    case ("64"):
                        Text = SetBatcherTotal("Totalizer11InvSourceConfig", text);
                      
                        break;
                    case ("25"):
                        Text = SetBatcherTotal("Totalizer12InvSourceConfig", text);
                        break;
                    case ("28"):
                        Text = SetBatcherTotal("Totalizer13InvSourceConfig", text);
                      
                        break;
                    case ("31"):
                        Text = SetBatcherTotal("Totalizer14InvSourceConfig", text);
                        break;
               

                    default:
                        break;
                }
            }
            return Text;
        }
        /// <summary>
        /// Rewrites the text only when the named totalizer source reads 231. In that case the
        /// DiscreteBatchFlowSource code picks which unit code item and which enumeration to use,
        /// and the unit label is resolved from them. In every other case the incoming text is
        /// returned.
        /// </summary>
        public string SetBatcherTotal(string totalizerSource, string text)
        {
            ushort source = Context.Device.ReadValue<ushort>(totalizerSource);
            ushort batcherFlowSource = Context.Device.ReadValue<ushort>("DiscreteBatchFlowSource");
            string massUnit = string.Empty;
            string labelText = string.Empty;
            string volumeUnit = string.Empty;
            if (!string.IsNullOrEmpty(source.ToString()) && source.ToString() == "231" && !string.IsNullOrEmpty(batcherFlowSource.ToString()))
            {
                switch (batcherFlowSource.ToString())
                {
                    
                    // Flow source codes fall into four groups, each naming a unit-code item and
                    // its enumeration: 0/26, then 5/16/23/29, then 62, then 91.
                    case "0":
                    case "26":
                        //this means mass flow
                        massUnit = "StdOrSpclMassTotalOrInventUnitCode";
                         volumeUnit = "StdOrSpclMassTotalOrInventUnitCodeEnumeration";

                        break;

                    case "5":
                    case "16":
                    case "23":
                    case "29":
                        massUnit = "StdOrSpclVolumeTotalOrInventUnitCode";
                        volumeUnit = "StdOrSpclVolumeTotalOrInventUnitCodeEnumeration";
                        break;

                    case "62":
                        massUnit = "GSVTotalOrInventUnitCode";
                        volumeUnit = "GSVTotalOrInventUnitCodeEnumeration";
                        break;

                    case "91":
                        massUnit = "FrequencyInputTotalorInventoryUnitCode";
                        volumeUnit = "FrequencyInputTotalorInventoryUnitCodeEnumeration";
                        break;


                    default:
                        break;
                }
                // massUnit names the item that holds the unit code and volumeUnit names the
                // enumeration that decodes it, whichever group matched.
                ushort source1 = Context.Device.ReadValue<ushort>(massUnit);
                EnumerationDefinition definition = Context.Device.NDDADeviceConfiguration.GetEnumeration(volumeUnit);
                // When the enumeration cannot be found, the caller's text is kept.
                if (definition != null)
                {
                    EnumItemDefinition item = definition.GetItemMatchingValue(source1);
                    // When the enumeration exists but has no entry for the code read, labelText
                    // stays empty and the method returns an empty string, not the incoming text.
                    if (item != null)
                    {
                        // Code 253 takes the unit string from the device item named by the unit
                        // tag's SpecialUnit. Any other code uses the localized label of the
                        // matching enumeration entry.
                        if (source1 == 253)
                        {
                            NDDADataItemDefinition definition1 = Context.Device.NDDADeviceConfiguration.GetDataItemTag(massUnit);
                            labelText = Context.Device.ReadValue<string>(definition1.SpecialUnit);
                        }
                        else
                        {
                            labelText = Context.Device.ResourceProvider.GetString(item.Label);
                        }
                    }
                }
                else
                {
                    labelText = text;
                }

            }
            else
            {
                labelText = text;
            }
            return labelText;
        }
        public void SetUnitLabel(string stringLabel)
        {
            // Treats the argument as a resource key: the widget's resource provider localizes it,
            // and the result goes through SetUnitText like any other unit string.
            SetUnitText(DeviceWidget.ResourceProvider.GetString(stringLabel));
        }

        /// <summary>Sets a new value for the UnitDataItem property, updating the bindings</summary>
        public void SetUnitDataItem(string unitName)
        {
            // The old item's handler is detached first, so a replaced unit item no longer drives
            // UnitText. If the widget returns the same instance, detaching and then reattaching
            // leaves exactly one subscription.
            if (_UnitDataItem != null)
            {
                try
                {
                    _UnitDataItem.PropertyChanged -= _UnitDataItem_PropertyChanged;

                }

                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }

            // Assigning through the property raises the UnitDataItem change notification.
            UnitDataItem = DeviceWidget.GetOrCreateBindableDataItem(unitName);
            
            if (_UnitDataItem != null)
            {
                _UnitDataItem.PropertyChanged += _UnitDataItem_PropertyChanged;
                // A fillTargetUnit item that has no value yet takes the device's current discrete
                // batch unit. The dynamic variant is used only for the widget named
                // ProcessVariableWidgetNew.
                if (unitName == "fillTargetUnit" && _UnitDataItem.Value == null)
                {


                    if (DeviceWidget.Name == "ProcessVariableWidgetNew")
                    {
                        SetUnitText(Context.Device.GetDynamicDiscreteBatchCurrentUnit());
                    }
                    else
                    {
                        SetUnitText(Context.Device.GetDiscreteBatchCurrentUnit());
                    }

                }
                // An item that already has a value sets UnitText at once, without waiting for its
                // first change. This and the fillTargetUnit case above never both run, because
                // that case requires a null value.
                if (_UnitDataItem.Value != null)
                {
                    SetUnitText(_UnitDataItem.Text);
                }

                // For the Gen5ProcessVariableWidgetNew widget on the same device identities that
                // SetUnitText tests, the item's Text is applied even while its Value is still
                // null.
                if (!string.IsNullOrEmpty(DeviceWidget.Name) && (DeviceWidget.Name == "Gen5ProcessVariableWidgetNew") && _UnitDataItem.Value == null && (Context.Device.Identity.DeviceTypeCode == 70 && Context.Device.Identity.SoftwareRevision >= 380 ||
                
                    (Context.Device.Identity.DeviceTypeCode == 70 && Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Context.Device.Identity.SoftwareRevision >= 38) ||
                    ((Context.Device.Identity.DeviceTypeCode == 72 && Context.Device.Identity.SoftwareRevision >= 284 && Context.Device.IsFeatureEnabled("IsModbus"))) ||
                    (Context.Device.Identity.DeviceTypeCode == 72 && Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Context.Device.Identity.SoftwareRevision >= 30 )||
                    Context.Device.Identity.DeviceTypeCode == 78 || Context.Device.Identity.DeviceTypeCode == 79))
                {
                    SetUnitText(_UnitDataItem.Text);
                }
               
            }
            else
            {
                // When no unit item can be created, an empty string still passes through
                // SetUnitText, so the GasPressure override can replace it.
                SetUnitText("");
            }
        }

        /// <summary>
        /// Backing field. SetUnitDataItem attaches its handler and Dispose detaches it.
        /// </summary>
        private DataItem _UnitDataItem;


        #endregion

        #region DataItem / Text

        /// <summary>
        /// Looked up from resources by InitializeConverter; it stays null when no resource named
        /// "TextConveter" is found.
        /// </summary>
        protected DataValueConveter TextConveter;

        private DataItem _DataItem;

        /// <summary>
        /// Item named by the main item's DynamicPrecision. A change in its value rewrites the main
        /// item's format string.
        /// </summary>
        private DataItem _DynamicPrecisionDataItem;

        private string _Text;

        /// <summary>Initializes the text converter and assigns the necessary fields</summary>
        protected void InitializeConverter()
        {
            // Passes the converter this control, the DataItem current at the time of the call and
            // the widget, then calls Initialize. A later SetDataItem does not update the
            // converter's DataItem.
            this.TextConveter = this.FindResource("TextConveter") as DataValueConveter;

            if (this.TextConveter != null)
            {
                this.TextConveter.Control = this;
                this.TextConveter.DataItem = DataItem;
                this.TextConveter.DeviceWidget = DeviceWidget;
                this.TextConveter.Initialize();
                
            }

          
        }

        /// <summary>Gets the DataItem that the text is databound to</summary>
        public DataItem DataItem
        {
            get { return _DataItem; }
            protected set
            {
                _DataItem = value;
                OnPropertyChanged("DataItem");
            }
        }

        /// <summary>Gets the Text value for display in the Text element</summary>
        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
                OnPropertyChanged("Text");
            }
        }

        /// <summary>Sets a new value for the DataItem property, updating the bindings</summary>
        public void SetDataItem(string dataItemName)
        {
            // Both the main handler and the precision subscription are removed before rebinding,
            // so an old item cannot keep updating this control.
            if (DataItem != null)
                DataItem.PropertyChanged -= DataItem_PropertyChanged;

            if (_DynamicPrecisionDataItem != null)
            {
                _DynamicPrecisionDataItem.PropertyChanged -= DynamicprecisionDataItem_PropertyChanged;
                _DynamicPrecisionDataItem = null;
            }

            // With no DeviceWidget, nothing new is bound and no handlers are attached.
            if (DeviceWidget != null)
            {
                DataItem = DeviceWidget.GetOrCreateBindableDataItem(dataItemName);

                if (DataItem != null)
                {
                    // DynamicPrecision names another item whose value controls the decimal places.
                    // It is subscribed before the main item, and only when the widget can create
                    // it.
                    if (!string.IsNullOrWhiteSpace(DataItem.Definition.DynamicPrecision))
                    {
                        var dynamicDecimeralItem = DeviceWidget.GetOrCreateBindableDataItem(DataItem.Definition.DynamicPrecision);
                        if (dynamicDecimeralItem != null)
                        {
                            dynamicDecimeralItem.PropertyChanged += DynamicprecisionDataItem_PropertyChanged;
                            _DynamicPrecisionDataItem = dynamicDecimeralItem;
                        }
                    }
                    DataItem.PropertyChanged += DataItem_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Updates the format string of the data item when its decimal precision item changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DynamicprecisionDataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Dispatcher.Invoke runs the real handler on the control's UI thread and blocks
                // the caller until it finishes. Failures are logged, not passed back to the
                // raising item.
                this.Dispatcher.Invoke(new System.ComponentModel.PropertyChangedEventHandler(DynamicprecisionProcessPropertyChanged), new object[] { sender, e });
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        private void DynamicprecisionProcessPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Acts only when the sender is the item named by DataItem's DynamicPrecision, and
                // on any property name, not only Value.
                DataItem item = sender as DataItem;
                if (DataItem != null && !string.IsNullOrWhiteSpace(DataItem.Definition.DynamicPrecision) && (DataItem.Definition.DynamicPrecision == item.Definition.Name))
                {
                    // Stores the precision item's DeviceValue as an Int16 in the device's
                    // precisionDic under the precision item's name, then reads back a format
                    // string for that name into DataItem.Definition.FormatString. For example, a
                    // DeviceValue of 3 stores 3 and sets whatever format GetPrecision returns for
                    // that key. The new format shows up at the next UpdateText.
                    Context.Device.PrecisionSettings.precisionDic[DataItem.Definition.DynamicPrecision] = Convert.ToInt16(Convert.ToInt16(item.DeviceValue));
                    DataItem.Definition.FormatString = Context.Device.PrecisionSettings.GetPrecision(DataItem.Definition.DynamicPrecision);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        private void DataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Runs ProcessPropertyChanged on the UI thread, because it sets bound control
                // properties.
                this.Dispatcher.Invoke(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged), new object[] { sender, e });

            }
            catch (Exception ex)
            {
                
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// Builds Text from the current value. A formatter formats the value, except
        /// RectangulartoPolarConverter, which formats a computed magnitude or phase. With no
        /// formatter the value's ToString() is used, and a null value gives an empty string. A
        /// failure is logged and Text is left unchanged.
        /// </summary>
        protected void UpdateText()
        {
            try
            {
                var formatter = GetFormatter();
                var formatString = GetFormatString();

                if (formatter != null && DataItem != null && DataItem.Value != null)
                {
                    if (formatter.Definition.Name == "RectangulartoPolarConverter" )
                    {
                        Text = formatter.Format(this.UpdateMagnitudePhase(DataItem, DataItem.Definition.IsReal), formatString);
                    }
                    else
                    {
                        Text = formatter.Format(DataItem.Value, formatString);
                    }
                }
                else if (DataItem.Value != null)
                {
                    Text = DataItem.Value.ToString();
                }
                else
                    Text = "";
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        private double UpdateMagnitudePhase(DataItem _item, Boolean isReal)
        {
            // The companion component is read from the device item named by BindedElement, on each
            // call.
            float FCB = this.Context.Device.ReadValue<float>(_item.Definition.BindedElement);

            double temp1 = Convert.ToDouble(_item.Value);
            double temp2 = Convert.ToDouble(FCB);

            double valueSquared = Math.Pow(Convert.ToDouble(_item.Value), 2);
            double boundSquared = Math.Pow(Convert.ToDouble(FCB), 2);

            // isReal selects the magnitude sqrt(v² + b²); otherwise the result is the angle
            // atan2(v, b) in degrees. For example, v = 3 and b = 4 gives a magnitude of 5 and a
            // phase of about 36.87.
            if (isReal)
                return Math.Sqrt(valueSquared + boundSquared);
            else
                return (Math.Atan2(temp1, temp2) * 180 / Math.PI);
        }

        /// <summary>
        /// Processes property changes from the data item and update the control as needed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var item = sender as DataItem;

            // Returns without doing anything when the sender is not a usable DataItem or there is
            // no device context.
            if (item == null || item.Definition == null || item.Definition.Name == null) return;
            if (Context == null || Context.Device == null) return;

                // For these three flow limit items on a device matching the Gas feature set, the
                // unit is rebound to GSVFlowRateUnitCode on every property change, whatever its
                // name. Each rebind moves the single unit handler.
                if (item.Definition.Name == "LowVolumeFlowLimitOfSensor" ||
                item.Definition.Name == "HighVolumeFlowLimitOfSensor" ||
                item.Definition.Name == "VolumeFlowMinimumRange")
                {
                    if (Context.Device.IsFeatureSetMatch("Gas"))
                    {
                        this.SetUnitDataItem("GSVFlowRateUnitCode");
                    }
                }

                // The frequency input limit items always rebind their unit to
                // FrequencyInputUnitCode, whatever property changed.
                if (item.Definition.Name == "FrequencyInputMeasFlowrateConstantLowLimit" ||
                 item.Definition.Name == "FrequencyInputMeasFlowrateConstantHighLimit")
                {
                    this.SetUnitDataItem("FrequencyInputUnitCode");
                }
            if (item == null)
                return;

            // Each property name updates the control property of the same meaning. Only "Value"
            // recomputes the displayed text.
            if (e.PropertyName == "Status")
                SetStatus(item.Status);

            if (e.PropertyName == "Enabled")
                Enabled = item.Enabled;

            if (e.PropertyName == "Visible")
                Visible = item.Visible;

            if (e.PropertyName == "ShowHideVisibility")
                HideorShowVisibility = item.ShowHideVisibility;

            if (e.PropertyName == "Value")
                UpdateText();

        }

        /// <summary>
        /// DynamicLabel has the form "first/second". The string read from the first item becomes
        /// the label; when it is blank, the second item is read instead. LabelText is set even if
        /// both are blank. For example, "A/B" with A reading "" shows whatever B reads.
        /// </summary>
        public void SetDynamicLabel()
        {
            try
            {
                var dataItemDefinition = Context.Device.GetDataItemDefinition(DataItem.Definition.Name);

                if (dataItemDefinition != null && !string.IsNullOrWhiteSpace(dataItemDefinition.DynamicLabel))
                {
                    var lableToLook = dataItemDefinition.DynamicLabel.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                    if (!string.IsNullOrWhiteSpace(lableToLook[0]))
                    {
                        var lableValue = Context.Device.ReadValue<string>(lableToLook[0]);

                        if (string.IsNullOrWhiteSpace(lableValue) && !string.IsNullOrWhiteSpace(lableToLook[1]))
                        {
                            lableValue = Context.Device.ReadValue<string>(lableToLook[1]);
                        }
                        this.SetLabelText(lableValue);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure while resolving the label is logged with the main item's name, and
                // LabelText is left as it was.
                log.Error("SetDynamicaLabel() method thrown the exception for the item " + DataItem.Definition.Name, ex);
            }
           
        }
        
        /// <summary>
        /// Returns the string to be used to format the DataItem's value for display.
        /// </summary>
        public virtual string GetFormatString()
        {
            // Precedence: the control definition's FormatString, then the data item's, then "". A
            // control-level format string therefore overrides any format that DynamicPrecision
            // writes to the data item's definition.
            string formatString = "";
            if (Definition != null && !string.IsNullOrWhiteSpace(Definition.FormatString))
                formatString = Definition.FormatString;
            else if (DataItem != null && DataItem.Definition != null && !string.IsNullOrWhiteSpace(DataItem.Definition.FormatString))
                formatString = DataItem.Definition.FormatString;
            return formatString;
        }

        /// <summary>
        /// Returns the IValueFormatter to be used to processes the unit's value for display.
        /// </summary>
        public virtual IValueFormatter GetUnitFormatter()
        {
            // Looks up the "Unit" element of the main item's definition. Its value names another
            // item definition, and a formatter is returned only when that definition's Formatter
            // is exactly "UnitFormatter". Otherwise null is returned, and the unit handler uses
            // the raw text.
            string formatter = "";
            if (Definition != null)
            {
                //PropertyDefinition for the Element Defintion 
                var element = DataItem.Definition.GetElement("Unit") as Core.PropertyDefinition;

                if(element != null && element.Value != null)
                {
                    var DataItemDefinition = Context.Device.GetDataItemDefinition(element.Value);

                    if (DataItemDefinition != null && DataItemDefinition.Formatter != null && DataItemDefinition.Formatter == "UnitFormatter")
                    {
                        formatter = DataItemDefinition.Formatter;
                        return DeviceWidget.Device.GetFormatter(formatter);
                    }
                        
                }
                
            }
            return null;

        }


        public virtual IValueFormatter GetFormatter()
        {
            // Precedence is the reverse of GetFormatString: the data item's Formatter, then the
            // control definition's Formatter, then the data item's DataType name, then "Generic".
            // The name is resolved by the widget's device; UpdateText treats a null result as
            // having no formatter.
            string formatter = "";
            if (DataItem != null && DataItem.Definition != null && !string.IsNullOrWhiteSpace(DataItem.Definition.Formatter))
                formatter = DataItem.Definition.Formatter;
            else if (Definition != null && !string.IsNullOrWhiteSpace(Definition.Formatter))
                formatter = Definition.Formatter;
            else if  (DataItem != null && DataItem.Definition != null && !string.IsNullOrWhiteSpace(DataItem.Definition.DataType))
                formatter =  DataItem.Definition.DataType;
            else
                formatter = "Generic";
            return DeviceWidget.Device.GetFormatter(formatter);

        }
        #endregion

        #region Status

        private IOStatus _Status;

        public IOStatus Status
        {
            get { return _Status; }
            protected set
            {
                _Status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Virtual, so a subclass may override it; the base version only stores the status and
        /// raises the Status notification.
        /// </summary>
        public virtual void SetStatus(IOStatus status)
        {
            this.Status = status;
        }

        #endregion

        #region Label / LabelText

        #region LabelText

        private string _LabelText;

        /// <summary>
        /// Gets the content for the Label element.
        /// </summary>
        public string LabelText
        {
            get { return _LabelText; }
            set
            {
                _LabelText = value;
                OnPropertyChanged("LabelText");
            }
        }

        /// <summary>
        /// The control definition's Label wins over the data item's. The chosen value is used as a
        /// resource key. With no data item, LabelText is left untouched.
        /// </summary>
        protected virtual void ApplyLabels()
        {
            if (DataItem != null && DataItem.Definition != null)
            {
                string label = !string.IsNullOrEmpty(this.Definition.Label) ? 
                    this.Definition.Label : 
                    this.DataItem.Definition.Label;

                LabelText = Context.ResourceProvider.GetString(label);

            }

        }

        /// <summary>
        /// SetLabel takes a resource key and localizes it, while SetLabelText below stores its text
        /// exactly as given.
        /// </summary>
        public void SetLabel(string Label)
        {
            LabelText = Context.ResourceProvider.GetString(Label);
        }


        public void SetLabelText(string text)
        {
            LabelText = text;
        }

        #endregion

        #region LabelItem

        private DataItem _LabelDataItem;

        /// <summary>The data item that gives the label for this element</summary>
        public DataItem LabelDataItem
        {
            get { return _LabelDataItem; }
            set
            {
                // Unlike UnitDataItem, this setter moves the change handler itself, so any
                // assignment, including the null in Dispose, keeps the subscription correct.
                if (_LabelDataItem != null)
                {
                    try
                    {
                        _LabelDataItem.PropertyChanged -= _LabelDataItem_PropertyChanged;
                    }
                    catch (Exception ex)
                    {

                        log.Error("Exception Captured", ex);
                    }
                }
                _LabelDataItem = value;
                if (_LabelDataItem != null)
                {
                    _LabelDataItem.PropertyChanged += _LabelDataItem_PropertyChanged;
                }
            }
        }

        private void _LabelDataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only "Value" changes update the label, which uses the item's Text, not its raw
            // value.
            if (e.PropertyName == "Value")
            {
                var item = sender as DataItem;
                if (item != null)
                {
                    LabelText = item.Text;
                }
            }
        }

        public void SetLabelDataItem(string labelItemName)
        {
            // Resolves the item named by the control definition's LabelItem through the widget.
            // Assigning through LabelDataItem attaches the label handler.
            LabelDataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.LabelItem);
        }

        #endregion
        #endregion
    }
}
