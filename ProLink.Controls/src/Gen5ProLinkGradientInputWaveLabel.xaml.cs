using System;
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
    /// Gradient Wave Input 2/3 Label
    /// </summary>
    public partial class Gen5ProLinkGradientInputWaveLabel : ProLinkDataControl
    {
        /// <summary>
        /// Holds the one assignment subscription picked in Initialize. It stays null when the
        /// device returns none, and then no handler is attached.
        /// </summary>
        IDeviceDataSubscription _ChannelVariableAssignmentSubscription;

        public Gen5ProLinkGradientInputWaveLabel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called by the host to initialize the control
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            InitializeConverter();

            // Type code 78 listens to the channel B assignment and every other device to
            // "ChannelAssignment". The handler also checks this type code, so the two must be kept in
            // step.
            if (Context.Device.Identity.DeviceTypeCode != 78)
            {
                //ChannelAssignment exists in pre gen 5 products. Call this only for Pre Gen 5 products
                _ChannelVariableAssignmentSubscription = Context.Device.GetSubscription("ChannelAssignment");
            }
            else
            {
                //For Gen5 Liquid products subscribe "OutputChannelBTypeAssignment".
                _ChannelVariableAssignmentSubscription = Context.Device.GetSubscription("OutputChannelBTypeAssignment");
            }
               

            // A null subscription leaves the label with only the text ApplyLabels gives it.
            if (_ChannelVariableAssignmentSubscription != null)
            {
                _ChannelVariableAssignmentSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(ProLinkGradientInputWaveLabelsubscription_DeviceSubscriptionEvent);
            }

            // Bindings in the XAML resolve against this control itself.
            this.DataContext = this;
 
        }

        /// <summary>
        /// Close the control
        /// </summary>
        public override void Close()
        {
            // The widget is detached from the device before the base close runs.
            Context.Device.RemoveControl(DeviceWidget);
            base.Close();
        }

        /// <summary>
        /// Fired when the culture is changed in the host
        /// </summary>
        /// <param name="culture"></param>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);

            // Rebuilds the label text from resources in the new culture.
            ApplyLabels();

        }

        /// <summary>
        /// Fired when a subscription is received from the device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ProLinkGradientInputWaveLabelsubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // One event can carry several results. Each is handled on its own, so when more than
            // one matches this control, the last match sets the text.
            foreach (var result in eventArgs.ItemValueResultCollection)
            {
                var itemValueResult = result;

                var enumeration = Context.Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");

                // For type code 78 only channel B results run below, so only the channel B case
                // changes the text for those devices.
                if (Context.Device.Identity.DeviceTypeCode != 78 || itemValueResult.Name == "OutputChannelBTypeAssignment")
                {
                    // definedItem is only used for the channel D value 7 case. It stays null when
                    // the item is missing or its value has no match in PVEnumeration.
                    DataItem milliAmpInputSource = DeviceWidget.GetItem("MilliampInputSource");

                    EnumItemDefinition definedItem = null;

                    if (milliAmpInputSource != null)
                    { 
                        definedItem = enumeration.GetItemMatchingValue(milliAmpInputSource.Value);
                    }

                    // Values not listed in a case leave the text unchanged. Convert.ToInt16 throws
                    // on a non-numeric value or one outside the Int16 range.
                    switch ((itemValueResult).Name)
                    {
                        case "OutputChannelCTypeAssignment":
                            if ((Convert.ToInt16(itemValueResult.Value)) == 14)
                            {
                                SetLabel("FrequencyInputMeasuredFrequency", "MeasuredFrequencyInput", "ChannelCLabel");
                            }

                            if (Convert.ToInt16(itemValueResult.Value) == 5)
                            {
                                // Type code 72 uses the "DiscreteInput" resource key, and the
                                // others use "DiscreateInput1". Both keys are looked up as
                                // written.
                                if (Context.Device.Identity.DeviceTypeCode == 72)
                                {
                                    SetLabel("0_DiscreteInput1Status", "DiscreteInput", "ChannelCLabel");
                                }
                                else
                                {
                                    SetLabel("0_DiscreteInput1Status", "DiscreateInput1", "ChannelCLabel");
                                }
                            }

                            if ((Convert.ToInt16(itemValueResult.Value)) == 13)
                            {
                                SetLabel("1_DiscreteInput2Status", "DiscreateInput2", "ChannelCLabel");
                            }

                            break;

                        case "OutputChannelDTypeAssignment":
                            if ((Convert.ToInt16(itemValueResult.Value)) == 14)
                            {
                                SetLabel("FrequencyInputMeasuredFrequency", "MeasuredFrequencyInput", "ChannelDLabel");
                            }

                            if (Convert.ToInt16(itemValueResult.Value) == 5)
                            {
                                SetLabel("0_DiscreteInput1Status", "DiscreateInput1", "ChannelDLabel");
                            }

                            if ((Convert.ToInt16(itemValueResult.Value)) == 13)
                            {
                                SetLabel("1_DiscreteInput2Status", "DiscreateInput2", "ChannelDLabel");
                            }

                            if ((Convert.ToInt16(itemValueResult.Value)) == 7)
                            {
                                // Without a matching PV entry, channel D value 7 leaves the text
                                // unchanged.
                                if (definedItem != null)
                                {
                                    SetInputLabel("mAIActualCurrentBeingMeasured", definedItem.Label, "ChannelDLabel");
                                }
                            }

                            break;

                        case "OutputChannelBTypeAssignment":
                            //If the discrete input is 5, it makes label as discrete input, else it remains mA Input.
                            if (Convert.ToInt16(itemValueResult.Value) == 5)
                            {
                                SetLabel("0_DiscreteInput1Status", "DiscreteInput", "ChannelBLabel");
                            }
                       
                            break;
                    }
                }

          
            }
        }

        /// <summary>
        /// Sets the Label Text for the Input Source
        /// </summary>
        /// <param name="DataItem">Source Variable Chosen</param>
        /// <param name="SourceLabel">The Label to be shown in each item</param>
        /// <param name="ChannelLabel">The Channel Label the item</param>
        private void SetLabel(string DataItem, string SourceLabel, string ChannelLabel)
        {
            // Every result calls this with a candidate item name. Only the control whose
            // definition name equals DataItem updates, giving text such as "<source> - <channel C
            // text>".
            if (Definition.Name == DataItem)
            {
                var concatenatedLabel = Context.ResourceProvider.GetString(SourceLabel) + " - " + Context.ResourceProvider.GetString(ChannelLabel);
                SetLabelText(concatenatedLabel);
            }
        }

        private void SetInputLabel(string DataItemLabel, string SourceLabel, string ChannelLabel)
        {
            // SourceLabel here is an enumeration label, which is still passed through GetString.
            // The result has the form "<item label> - <channel> - <source>".
            if (DataItem.Definition.Name == DataItemLabel)
            {
                var concatenatedLabel = Context.ResourceProvider.GetString(Definition.Label) + " - " + Context.ResourceProvider.GetString(ChannelLabel) + " - " + Context.ResourceProvider.GetString(SourceLabel);
                SetLabelText(concatenatedLabel);
            }
        }

        /// <summary>
        /// Called when the control is disposing
        /// </summary>
        /// <param name="disposable"></param>
        protected override void Dispose(bool disposable)
        {
            // Removing a new delegate for the same method on the same instance detaches the
            // earlier one, so device events stop reaching the disposed control.
            if (disposable)
            {
                if (_ChannelVariableAssignmentSubscription != null)
                {
                    _ChannelVariableAssignmentSubscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(ProLinkGradientInputWaveLabelsubscription_DeviceSubscriptionEvent);
                }
            }

            base.Dispose(disposable);
        }
    }
}
