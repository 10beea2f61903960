/*
 * A WPF data control that rewrites its own label text when the device reports which variable is
 * assigned to an output channel. Initialize attaches one handler to two device subscriptions. The
 * handler looks up each reported value in "PVEnumeration", or failing that in a discrete-output
 * enumeration picked by device type, then chooses a channel label from the result name and device
 * type code and hands both to SetLabel. SetLabel changes text only when this control's data item
 * matches the target name, so many instances can receive the same events and each updates just its
 * own label. Dispose detaches the handler from both subscriptions and disposes the item
 * collection.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace ProLink.Controls
{
	/// <summary>
	/// Gradient Wave Input/Output 2/3 Label
	/// </summary>
	public partial class Gen5ProLinkGradientOutputWaveLabel : ProLinkDataControl
	{
        /// <summary>
        /// Disposed and set to null in Dispose; the null check there keeps a second Dispose call
        /// from disposing it again.
        /// </summary>
        ProLink.Core.ItemCollection itemstoReadCollection = new ProLink.Core.ItemCollection();
        
       
        /// <summary>
        /// Both subscriptions feed the same handler and are kept in fields so Dispose can detach it
        /// from each.
        /// </summary>
        IDeviceDataSubscription channelVariableAssignmentSubscription;
        IDeviceDataSubscription discreteOutputAssignmentSubscription;

        public Gen5ProLinkGradientOutputWaveLabel()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Fired when the culture is changed in the host
        /// </summary>
        /// <param name="culture"></param>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);

            ApplyLabels();
        }
        
        /// <summary>
        /// Fired when a subscription is received from the device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ProLinkGradientWaveLabelsubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Each result in one event is handled on its own, and a result whose value matches
            // neither enumeration is skipped without changing the label.
            foreach (var result in eventArgs.ItemValueResultCollection)
            {
                var itemValueResult = result;


                var enumeration = Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
                
                // The value is first read as a process variable code; only when that lookup finds
                // nothing is it tried as a discrete output assignment.
                var definedItem = enumeration.GetItemMatchingValue(itemValueResult.Value);

                if (definedItem == null)
                {
                    // Gen5 devices and type codes 76, 79 and 82 use
                    // "DiscreteOutputAssignmentEnumeration"; every other device uses
                    // "DiscreteOutput1AssignmentEnumeration".
                    if (Context.Device.IsGen5Device || Context.Device.Identity.DeviceTypeCode == 76
                        || Context.Device.Identity.DeviceTypeCode == 79
                        || Context.Device.Identity.DeviceTypeCode == 82)
                    {
                        enumeration = Context.Device.NDDADeviceConfiguration.GetEnumeration("DiscreteOutputAssignmentEnumeration");
                    }
                    else
                    {
                        enumeration = Context.Device.NDDADeviceConfiguration.GetEnumeration("DiscreteOutput1AssignmentEnumeration");
                    }

                    definedItem = enumeration.GetItemMatchingValue(itemValueResult.Value);
                }

                if (definedItem != null)
                {
                    string Channel3Output = string.Empty;
                    string Channel3Label = string.Empty;
                    string Channel4Output = string.Empty;
                    string Channel4Label = string.Empty;

                    // Type code 71 moves the discrete outputs one channel later, with DO1 on C and
                    // DO2 on D, while other devices use B and C. Only the DO1 fallback case and
                    // the DO2 cases below read these four names.
                    if (Context.Device.Identity.DeviceTypeCode == 71)
                    {
                        Channel3Output = "ChannelCDiscreteOutput";
                        Channel3Label = "ChannelCLabel";
                        Channel4Output = "ChannelDSecondaryDiscreteOutput";
                        Channel4Label = "ChannelDLabel";
                    }
                    else
                    {
                        Channel3Output = "ChannelBDiscreteOutput";
                        Channel3Label = "ChannelBLabel";
                        Channel4Output = "ChannelCSecondaryDiscreteOutput";
                        Channel4Label = "ChannelCLabel";
                    }

                    // Each case names the data item whose control should change, so one event that
                    // carries several results may relabel several different controls, each
                    // matching just one case.
                    switch (itemValueResult.Name)
                    {
                        #region Primary Output

                        case "PrimaryMAOVariableCode":
                            // The channel A text is read straight from resources with no feature
                            // check, unlike the other cases that go through GetChannelLabel, so
                            // this channel part is never left empty by a disabled feature.
                            string outputChannelALabel = Context.ResourceProvider.GetString("ChannelALabel");
                            SetLabel("PrimarymAOutputActual", definedItem.Label, outputChannelALabel);
                                
                            break;

                        #endregion

                        #region Secondary Output

                        case "SecondaryVariableCodeHART":
                            SetLabel("SecondarymAOutputActual", definedItem.Label, GetChannelLabel("ChannelBSecondaryOutput", "ChannelBLabel"));
                            break;

                        #endregion

                        #region Tertiary Output

                        case "TertiaryMAOSource":
                                SetLabel("TertiaryMAOActualValue", definedItem.Label, GetChannelLabel("ChannelCTertiaryOutput", "ChannelCLabel"));
                            break;

                        #endregion

                        #region Pulse Output

                        case "FreqPulseOutputVariableCode":
                            
                            // Type codes 75, 76, 79 and 82 show the frequency output on channel B;
                            // every other device shows it on channel C.
                            if (Context.Device.Identity.DeviceTypeCode == 75
                                || Context.Device.Identity.DeviceTypeCode == 76
                                || Context.Device.Identity.DeviceTypeCode == 79
                                || Context.Device.Identity.DeviceTypeCode == 82)
                            {
                                SetLabel("PresentOutputFrequency", definedItem.Label, GetChannelLabel("ChannelBFrequencyOutput", "ChannelBLabel"));
                            }
                            else
                            {
                                SetLabel("PresentOutputFrequency", definedItem.Label, GetChannelLabel("ChannelCFrequency", "ChannelCLabel"));
                            }

                            break;

                        #endregion

                        #region Secondary Pulse Output

                        case "SecondaryfrequencyOutputSource":
                            
                            // Type code 76 puts the second frequency output on channel A; other
                            // devices may show B, D, both joined by a comma, or neither.
                            if (Context.Device.Identity.DeviceTypeCode == 76)
                            {
                                SetLabel("PresentOutput2Frequency", definedItem.Label, GetChannelLabel("ChannelASecondaryFrequencyOutput", "ChannelALabel"));
                            }
                            else
                            {
                                SetLabel("PresentOutput2Frequency", definedItem.Label, GetChannelLabel("ChannelBSecondaryFrequencyOutput", "ChannelDSecondaryFrequencyOutput", "ChannelBLabel", "ChannelDLabel"));
                            }

                            break;

                        #endregion

                        #region Discrete Output

                        case "DiscreteOutput1Assignment":
                            // For 76, 79 and 82 DO1 is always on channel B, whatever the
                            // Channel3Output and Channel3Label choice above picked.
                            if (Context.Device.Identity.DeviceTypeCode == 76
                                || Context.Device.Identity.DeviceTypeCode == 79
                                || Context.Device.Identity.DeviceTypeCode == 82)
                            {
                                SetLabel("4_DO1Status", definedItem.Label, GetChannelLabel("ChannelBDiscreteOutput", "ChannelBLabel"));
                            }
                            else
                            {
                                SetLabel("4_DO1Status", definedItem.Label, GetChannelLabel(Channel3Output, Channel3Label));
                            }

                            break;

                        case "DiscreteOutput2Assignment":
                            if (Context.Device.Identity.DeviceTypeCode == 76)
                            {
                                SetLabel("5_DO2Status", definedItem.Label, GetChannelLabel("ChannelASecondaryDiscreteOutput", "ChannelALabel"));
                            }
                            else if (Context.Device.Identity.DeviceTypeCode == 73 && definedItem.Label == "NOCTBR")
                            {
                                if (Context.Device.IsFeatureEnabled("IsNOCPhaseAdvisorFeature"))
                                {
                                    SetLabel("5_DO2Status", definedItem.Label, GetChannelLabel(Channel4Output, Channel4Label));
                                }
                                else
                                {
                                    SetLabel("DO");
                                }
                            }
                            else
                            {
                                SetLabel("5_DO2Status", definedItem.Label, GetChannelLabel(Channel4Output, Channel4Label));
                            }

                            break;

                        case "DiscreteOutput3Assignment":
                            // DO3 is always placed on channel D, with no device type check.
                            SetLabel("8_DO3Status", definedItem.Label, GetChannelLabel("ChannelDTertiaryDiscreteOutput", "ChannelDLabel"));

                            break;

                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Returns the localized channel label when the device reports the output feature as
        /// enabled, else an empty string. SetLabel still adds both separators, so a disabled
        /// feature yields text like "Label -  - Source" with a blank middle part.
        /// </summary>
        private string GetChannelLabel(string Channel1Output, string Channel1label)
        {
            string channelLabel = string.Empty;
            if (Context.Device.IsFeatureEnabled(Channel1Output))
            {
                channelLabel = Context.ResourceProvider.GetString(Channel1label); 
            }

            return channelLabel;
        }

        /// <summary>
        /// Joins up to two channel labels in order. With both features enabled the result is the
        /// first label, then ", ", then the second; with only one enabled it is that label alone;
        /// with neither it is an empty string.
        /// </summary>
        private string GetChannelLabel(string Channel1Output, string Channel2Output, string Channel1label, string Channel2label)
        {
            string channelLabel = string.Empty;
            if (Context.Device.IsFeatureEnabled(Channel1Output))
            {
                channelLabel = Context.ResourceProvider.GetString(Channel1label);
            }

            if (Context.Device.IsFeatureEnabled(Channel2Output))
            {
                // Testing the first label for blank text keeps a leading ", " out of the result
                // when the first feature is off or its resource string is empty.
                if (!string.IsNullOrWhiteSpace(channelLabel))
                {
                    channelLabel = channelLabel + ", " + Context.ResourceProvider.GetString(Channel2label);
                }
                else
                {
                    channelLabel = Context.ResourceProvider.GetString(Channel2label);   
                }
            }

            return channelLabel;
        }

        private void SetLabel(string DataItemLabel, string SourceLabel, string ChannelLabel)
        {
            // Context is checked because the next line reads the resource provider from it; the
            // name check means controls showing other items ignore the call.
            if (DataItem.Definition.Name == DataItemLabel && Context != null)
            {
                // Order is this control's own localized definition label, then the channel text as
                // passed in, since callers already localized it, then the localized source label,
                // for example "Definition - Channel B - Source".
                var concatenatedLabel = Context.ResourceProvider.GetString(Definition.Label) + " - " + ChannelLabel + " - " + Context.ResourceProvider.GetString(SourceLabel);
                SetLabelText(concatenatedLabel);
            }
        }
		
        /// <summary>
        /// Called by the host to initialize the control
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            InitializeConverter();

            // GetSubscription can return null, so the handler is attached only to the
            // subscriptions that exist; Dispose repeats these null checks.
            channelVariableAssignmentSubscription = Context.Device.GetSubscription("ChannelVariableAssignment");

            if (channelVariableAssignmentSubscription != null)
            {
                channelVariableAssignmentSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(ProLinkGradientWaveLabelsubscription_DeviceSubscriptionEvent);
            }

            discreteOutputAssignmentSubscription = Context.Device.GetSubscription("DiscreteOutputAssignment");

            if (discreteOutputAssignmentSubscription != null)
            {
                discreteOutputAssignmentSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(ProLinkGradientWaveLabelsubscription_DeviceSubscriptionEvent);
            }

            // Setting DataContext to the control itself lets the XAML bind directly to the
            // control's own properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Close the control
        /// </summary>
        public override void Close()
        {
            // The base Close runs first here, before the widget is removed from the device.
            base.Close();

            Context.Device.RemoveControl(DeviceWidget);
        }

        /// <summary>
        /// Called when the control is disposing
        /// </summary>
        /// <param name="disposable"></param>
        protected override void Dispose(bool disposable)
        {
            // Managed cleanup runs only when disposing is true; the base Dispose is called in both
            // cases.
            if (disposable)
            {
                if (itemstoReadCollection != null)  
                {
                    itemstoReadCollection.Dispose(); 
                    itemstoReadCollection = null;   
                }

                if (channelVariableAssignmentSubscription != null)
                {
                    // A new delegate instance removes the earlier one because delegates compare
                    // equal by target object and method, so the handler is really detached.
                    channelVariableAssignmentSubscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(ProLinkGradientWaveLabelsubscription_DeviceSubscriptionEvent);
                }

                if (discreteOutputAssignmentSubscription != null)
                {
                    discreteOutputAssignmentSubscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(ProLinkGradientWaveLabelsubscription_DeviceSubscriptionEvent);
                }
            }

            base.Dispose(disposable);
        }
	}
}
