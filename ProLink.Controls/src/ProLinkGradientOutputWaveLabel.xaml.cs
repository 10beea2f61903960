/*
 * Shows a label made of the control's own localized name, a dash, and the name of the source
 * assigned to an output or digital I/O channel, and updates it as assignments change. Initialize
 * attaches one handler to the ChannelVariableAssignment and DiscreteOutputAssignment subscriptions
 * when the device provides them. The handler resolves each reported value to an enumeration entry,
 * chosen by device type code, feature flags and item name, then maps the item name to the label it
 * affects. SetLabel changes text only when that label is this control's own data item.
 */
using System;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace ProLink.Controls
{
    /// <summary>
    /// Monitors for changes in the analog output that is routed to the mA label.
    /// </summary>
    public partial class ProLinkGradientOutputWaveLabel : ProLinkDataControl
    {
        ItemCollection itemstoReadCollection = new ItemCollection();
        /// <summary>
        /// Both subscriptions are kept so Dispose can detach from the same objects obtained in
        /// Initialize.
        /// </summary>
        private IDeviceDataSubscription _ChannelVariableAssignmentSubscription;
        private IDeviceDataSubscription _DiscreteOutputAssignmentSubscription;

        public ProLinkGradientOutputWaveLabel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Base handling runs first, then the labels are reapplied so the text follows the new
        /// culture.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            this.ApplyLabels();
        }

        /// <summary>
        /// Expects ResultValueItemsEventArgs, and any other SubscriptionEvent type makes the cast
        /// throw. Items are handled one at a time, and each step below may replace the entry found
        /// by an earlier step, so the last applicable rule wins.
        /// </summary>
        private void ProLinkGradientWaveLabelsubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            EnumerationDefinition enumDefinition;

            foreach (ItemValueResult item in ((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection)
            {
                // The primary variable enumeration is the first candidate for every item.
                enumDefinition = ((Device)(this.Context.Device)).NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                EnumItemDefinition itemDefitnition = null;

                // With any of these features enabled, the lookup also requires the entry's
                // IncludeIf condition to match the device's feature set.
                if (Context.Device.IsFeatureEnabled("IsTBRETOEnabled") || Context.Device.IsFeatureEnabled("IsTMREnabled") || Context.Device.IsFeatureEnabled("IsTBREnabled") || Context.Device.IsFeatureEnabled("IsTMRETO18922"))
                {
                    itemDefitnition = GetMatchingItem(item.Value, enumDefinition);
                }
                else
                {
                    itemDefitnition = enumDefinition.GetItemMatchingValue(item.Value);
                }

                // Values not found among the primary variables are looked up as discrete output
                // assignments; device type codes 70 and 71 use a differently named enumeration.
                if (itemDefitnition == null)
                {
                    if (((Device)(this.Context.Device)).Identity.DeviceTypeCode == 70 || ((Device)(this.Context.Device)).Identity.DeviceTypeCode == 71)
                    {
                        enumDefinition = ((Device)(this.Context.Device)).NDDADeviceConfiguration.GetEnumeration("DiscreteOutputAssignmentEnumeration");
                    }
                    else
                    {
                        enumDefinition = ((Device)(this.Context.Device)).NDDADeviceConfiguration.GetEnumeration("DiscreteOutput1AssignmentEnumeration");
                    }
                    itemDefitnition = enumDefinition.GetItemMatchingValue(item.Value);
                }

                // This runs even when a match was already found and replaces it with the dynamic
                // enumeration's entry, or with null if the value is absent there.
                if (((Device)(this.Context.Device)).Identity.DeviceTypeCode == 61 && Context.Device.IsFeatureEnabled("IsOrionViscomasterDynamic"))
                {
                    enumDefinition = ((Device)(this.Context.Device)).NDDADeviceConfiguration.GetEnumeration("PVEnumeration_Dynamic");
                    itemDefitnition = enumDefinition.GetItemMatchingValue(item.Value);
                }

                // For device type codes 60, 61 and 111, digital I/O items use their own
                // enumerations: each input item has its own, and both output items share the
                // discrete assignment enumeration.
                if (((Device)(this.Context.Device)).Identity.DeviceTypeCode == 60 || ((Device)(this.Context.Device)).Identity.DeviceTypeCode == 111 || ((Device)(this.Context.Device)).Identity.DeviceTypeCode == 61)
                {
                    if (item.Name == "dio_output_option_1" || item.Name == "dio_input_option_1" || item.Name == "dio_output_option_2" || item.Name == "dio_input_option_1_Modbus")
                    {
                        if (item.Name == "dio_input_option_1")
                        {
                            enumDefinition = ((Device)(this.Context.Device)).NDDADeviceConfiguration.GetEnumeration("di_Input_option_1Enumeration");
                        }

                        else if (item.Name == "dio_input_option_1_Modbus")
                        {
                            enumDefinition = ((Device)(this.Context.Device)).NDDADeviceConfiguration.GetEnumeration("di_Input_option_1_ModbusEnumeration");
                        }

                        else
                        {
                            enumDefinition = ((Device)(this.Context.Device)).NDDADeviceConfiguration.GetEnumeration("DiscreteAssignmentEnumeration");
                        }

                        itemDefitnition = enumDefinition.GetItemMatchingValue(item.Value);
                    }

                }


                // Unresolved values leave the label unchanged.
                if (itemDefitnition != null)
                {
                    switch (item.Name)
                    {

                        // The primary output feeds two label names, so a control bound to either
                        // PrimarymAOutputActual or AnalogOutput picks it up.
                        case "PrimaryMAOVariableCode":
                            if (string.IsNullOrWhiteSpace(itemDefitnition.DynamicLabel))
                            {
                                this.SetLabel("PrimarymAOutputActual", itemDefitnition.Label);
                                this.SetLabel("AnalogOutput", itemDefitnition.Label);
                            }
                            else
                            {
                                // A non-blank DynamicLabel means the device supplies the text,
                                // which is looked up by the entry's Name rather than taken from
                                // its static Label.
                                var Primarylabel = this.Context.Device.GetDynamicLabel(itemDefitnition.Name);
                                this.SetLabel("PrimarymAOutputActual", Primarylabel);
                                this.SetLabel("AnalogOutput", Primarylabel);

                            }
                            // On device type 61 with the relative density feature and software
                            // revision 17 or later, an entry value of 32 replaces only the
                            // PrimarymAOutputActual text with the GasPurityConcentration string;
                            // AnalogOutput keeps the label set above.
                            if (((Device)(this.Context.Device)).Identity.DeviceTypeCode == 61 && Context.Device.IsFeatureEnabled("IsOrionRelativeDensity") && ((Device)(this.Context.Device)).Identity.SoftwareRevision >= 17 && Convert.ToString(itemDefitnition.Value) == "32")
                            {
                                var Primarylabel = this.Context.ResourceProvider.GetString("GasPurityConcentration");
                                this.SetLabel("PrimarymAOutputActual", Primarylabel);

                            }
                            break;

                        case "SecondaryVariableCodeHART":
                            if (string.IsNullOrWhiteSpace(itemDefitnition.DynamicLabel))
                            {
                                this.SetLabel("SecondarymAOutputActual", itemDefitnition.Label);
                            }
                            else if (((Device)(this.Context.Device)).NDDADeviceConfiguration.GetDataItemTag(itemDefitnition.DynamicLabel) != null)
                            {
                                // Dynamic labels are used only when the configuration has a data
                                // item tag for them; otherwise this case sets nothing before the
                                // override check below.
                                var Secondarylabel = this.Context.Device.GetDynamicLabel(itemDefitnition.Name);
                                this.SetLabel("SecondarymAOutputActual", Secondarylabel);
                            }

                            if (((Device)(this.Context.Device)).Identity.DeviceTypeCode == 61 && Context.Device.IsFeatureEnabled("IsOrionRelativeDensity") && ((Device)(this.Context.Device)).Identity.SoftwareRevision >= 17 && Convert.ToString(itemDefitnition.Value) == "32")
                            {
                                var Secondarylabel = this.Context.ResourceProvider.GetString("GasPurityConcentration");
                                this.SetLabel("SecondarymAOutputActual", Secondarylabel);

                            }
                            break;

                        // Each remaining case maps one assignment item to one label name and uses
                        // the entry's static Label.
                        case "TertiaryMAOSource":
                            this.SetLabel("TertiaryMAOActualValue", itemDefitnition.Label);
                            break;

                        case "FreqPulseOutputVariableCode":
                            this.SetLabel("PresentOutputFrequency", itemDefitnition.Label);
                            break;

                        case "SecondaryfrequencyOutputSource":
                            this.SetLabel("PresentOutput2Frequency", itemDefitnition.Label);
                            break;

                        case "DiscreteOutput1Assignment":
                            this.SetLabel("4_DO1Status", itemDefitnition.Label);
                            break;

                        case "DiscreteOutput2Assignment":
                            this.SetLabel("5_DO2Status", itemDefitnition.Label);
                            break;

                        case "DiscreteOutput3Assignment":
                            this.SetLabel("8_DO3Status", itemDefitnition.Label);
                            break;

                        // The standard and Modbus input items both drive the same DIG_ACTIVE_1
                        // label.
                        case "dio_input_option_1":
                            this.SetLabel("DIG_ACTIVE_1", itemDefitnition.Label);
                            break;

                        case "dio_input_option_1_Modbus":
                            this.SetLabel("DIG_ACTIVE_1", itemDefitnition.Label);
                            break;

                        case "dio_output_option_1":
                            this.SetLabel("DIG_IO_ACTIVE_1", itemDefitnition.Label);
                            break;

                        case "dio_output_option_2":
                            this.SetLabel("DIG_IO_ACTIVE_2", itemDefitnition.Label);
                            break;

                    }

                }
            }

        }
        /// <summary>
        /// Compares values by ToString, so values of different numeric types with the same digits,
        /// such as an int 5 and a short 5, match. Returns the first child that also passes
        /// IncludeIf, or null when the value is null or nothing matches.
        /// </summary>
        public EnumItemDefinition GetMatchingItem(object value, EnumerationDefinition dataItem)
        {
            if (value == null)
            {
                return null;
            }

            foreach (EnumItemDefinition child in dataItem.Children)
            {
                if (child.Value.ToString() == value.ToString() && this.Context.Device.IsFeatureSetMatch(child.IncludeIf))
                {
                    return child;
                }
            }
            return null;
        }


        /// <summary>
        /// Sets the TextBlock label based on the current ChannelVariableType
        /// </summary>

        void SetLabel(string DataItemLabel, string SourceLabel)
        {
            // Each call names the label it would update, and only the instance whose data item
            // definition has that name changes its text. The text is the localized own label, a
            // dash, and SourceLabel passed through the resource provider, for example Analog
            // Output-Mass Flow Rate.
            if (this.DataItem != null && this.DataItem.Definition != null && this.DataItem.Definition.Name == DataItemLabel)
            {
                this.SetLabelText(Context.ResourceProvider.GetString(this.Definition.Label) + "-" + Context.ResourceProvider.GetString(SourceLabel));
            }
        }


        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.InitializeConverter();

            this._ChannelVariableAssignmentSubscription = this.Context.Device.GetSubscription("ChannelVariableAssignment");
            // Either subscription may be absent for a device; only the ones returned are attached,
            // and both share one handler.
            if (this._ChannelVariableAssignmentSubscription != null)
            {
                _ChannelVariableAssignmentSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(ProLinkGradientWaveLabelsubscription_DeviceSubscriptionEvent);
            }

            this._DiscreteOutputAssignmentSubscription = this.Context.Device.GetSubscription("DiscreteOutputAssignment");
            if (this._DiscreteOutputAssignmentSubscription != null)
            {
                _DiscreteOutputAssignmentSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(ProLinkGradientWaveLabelsubscription_DeviceSubscriptionEvent);
            }

            // Device type code 30 receives a fixed FlowRate source text here through the
            // one-argument SetLabel overload, in addition to any subscription events.
            if (((Device)(this.Context.Device)).Identity.DeviceTypeCode == 30)
            {
                this.SetLabel(Context.ResourceProvider.GetString(this.Definition.Label) + "-" + Context.ResourceProvider.GetString("FlowRate"));
            }
            // Bindings in the control's XAML resolve against the control itself.
            DataContext = this;
        }

        /// <summary>
        /// Is called when the control is closed
        /// </summary>
        public override void Close()
        {
            base.Close();
            // After base cleanup, the control's widget is detached from the device.
            this.Context.Device.RemoveControl(this.DeviceWidget);
        }

        protected override void Dispose(bool disposable)
        {
            // Handlers are removed with new delegate instances, which works because delegate
            // removal matches on target and method.
            if (disposable)
            {
                if (itemstoReadCollection != null)
                {
                    itemstoReadCollection.Dispose();
                    // Nulling the field makes a repeated Dispose skip disposing the collection a
                    // second time.
                    itemstoReadCollection = null;
                }

                if (_ChannelVariableAssignmentSubscription != null)
                {
                    _ChannelVariableAssignmentSubscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(ProLinkGradientWaveLabelsubscription_DeviceSubscriptionEvent);
                }
                if (_DiscreteOutputAssignmentSubscription != null)
                {
                    _DiscreteOutputAssignmentSubscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(ProLinkGradientWaveLabelsubscription_DeviceSubscriptionEvent);
                }
            }

            // Base disposal runs whether or not disposable is true.
            base.Dispose(disposable);
        }
    }
}
