/*
 * Shows the unit label of the variable a device reports as its primary variable, in place of the
 * item's own value. The variable code is read once at construction and then refreshed from the
 * device's ChannelVariableAssignment subscription. GetFormatedText maps the current code to a
 * units enumeration, reads the selected unit from the device and returns its localized label.
 * Dispose detaches the subscription handler.
 */
using NLog;

namespace ProLink.Core.Client
{
    public class PrimaryvariableunitDataItem : DataItem
    {
        #region Fields

        #endregion

        private readonly ClientNDDADevice Device;
        /// <summary>
        /// -1 means no known code, which gives empty text. The constructor's device read replaces
        /// it.
        /// </summary>
        private short PrimaryvariableCode = -1;
        private readonly IDeviceDataSubscription subscription;

        #region Constructors

        public PrimaryvariableunitDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition, device, stringProvider)
        {
            Device = device;
            PrimaryvariableCode = device.ReadValue<short>("PrimaryMAOVariableCode");
            subscription = device.GetOrCreateSubscription("ChannelVariableAssignment");
            if (subscription != null)
            {
                subscription.DeviceSubscriptionEvent += subscription_DeviceSubscriptionEvent;
            }

        }

        /// <summary>
        /// Updates the code only when the event carries PrimaryMAOVariableCode with a non-null
        /// value; otherwise the last code stays.
        /// </summary>
        void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs.ItemValueResultCollection.Contains("PrimaryMAOVariableCode"))
            {
                if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value != null)
                {
                    PrimaryvariableCode = System.Convert.ToInt16(eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value);
                }
            }
        }
        #endregion

        /// <summary>
        /// Codes 0 and 6 share the volume-flow units, 4 uses velocity, 5 mass and 12 corrected
        /// volume. -1 and any other code give empty text. Each branch reads the unit code from the
        /// device and looks it up in its enumeration, returning empty text when nothing matches.
        /// Exceptions are not caught here; the inherited Text getter logs them and shows empty
        /// text.
        /// </summary>
        public override string GetFormatedText()
        {
            string valueString = string.Empty;

            if (PrimaryvariableCode == -1)
            {
                valueString = string.Empty;
            }

            else if (PrimaryvariableCode == 0 || PrimaryvariableCode == 6)
            {
                var indexValue = "VolumeFlowUnitsEnumeration";
                var indexValueUnits = "VolumeFlowUnits";
                var variable = Device.NDDADeviceConfiguration.GetEnumeration(indexValue);
                var volUnits = Device.ReadValue<short>(indexValueUnits);
                var volFlowScale = variable.GetItemMatchingValue(volUnits);
                if (volFlowScale != null)
                {
                    // The special-unit text is read from the device tag named by the units
                    // definition's SpecialUnit.
                    if (volUnits == 253) // Special Units
                    {
                        var _DataItringDefinition = Device.NDDADeviceConfiguration.GetDataItemTag("VolumeFlowUnits");
                        valueString = Device.ReadValue<string>(_DataItringDefinition.SpecialUnit);
                    }
                    else
                    {
                        valueString = Device.ResourceProvider.GetString(volFlowScale.Label);
                    }
                }

            }
            else if (PrimaryvariableCode == 4)
            {
                var indexValue = "VelocityFlowUnitsEnumeration";
                var indexValueUnits = "VelocityFlowUnits";
                var variable = Device.NDDADeviceConfiguration.GetEnumeration(indexValue);
                var velocityValue = Device.ReadValue<short>(indexValueUnits);
                var velocityUnits = variable.GetItemMatchingValue(velocityValue);
                if (velocityUnits != null)
                {
                    valueString = Device.ResourceProvider.GetString(velocityUnits.Label);
                }

            }

            else if (PrimaryvariableCode == 5)
            {
                var indexValue = "MassFlowUnitsEnumeration";
                var indexValueUnits = "MassFlowUnits";
                var variable = Device.NDDADeviceConfiguration.GetEnumeration(indexValue);
                var massValue = Device.ReadValue<short>(indexValueUnits);
                var massUnits = variable.GetItemMatchingValue(massValue);
                if (massUnits != null)
                {
                    // The enumeration item's text names a data item definition, whose string value
                    // is read from the device. When no such definition exists, the enumeration
                    // text itself is returned.
                    if (massValue == 253) // Special Units
                    {
                        valueString = massUnits.ToString();
                        var dataItem = Device.GetDataItemDefinition(valueString);
                        if (dataItem != null)
                        {
                            valueString = Device.ReadValue<string>(dataItem.Name);
                        }
                    }
                    else
                    {
                        valueString = Device.ResourceProvider.GetString(massUnits.Label);
                    }
                }
            }
            else if (PrimaryvariableCode == 12)
            {
                var indexValue = "correctedVolumeFlowUnitsEnumeration";
                var indexValueUnits = "correctedVolumeFlowUnits";
                var variable = Device.NDDADeviceConfiguration.GetEnumeration(indexValue);
                var volUnits = Device.ReadValue<short>(indexValueUnits);
                var volFlowScale = variable.GetItemMatchingValue(volUnits);
                if (volFlowScale != null)
                {
                    // Uses the same special-unit lookup as the mass branch.
                    if (volUnits == 253) // Special Units
                    {

                        valueString = volFlowScale.ToString();
                        var dataItem = Device.GetDataItemDefinition(valueString);
                        if (dataItem != null)
                        {
                            valueString = Device.ReadValue<string>(dataItem.Name);
                        }
                    }
                    else
                    {
                        valueString = Device.ResourceProvider.GetString(volFlowScale.Label);
                    }
                }
            }
            return valueString;
        }

        /// <summary>
        /// Unhooks the handler before the base class releases the device and definition.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && subscription != null)
            {
                subscription.DeviceSubscriptionEvent -= subscription_DeviceSubscriptionEvent;
            }
            base.Dispose(isDisposing);
        }

    }

}
