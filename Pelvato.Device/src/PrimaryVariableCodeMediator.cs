using System;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Controls;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Description of PrimaryVariableCodeMediator.
    /// </summary>
    internal class PrimaryVariableCodeMediator
    : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region constructors and destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PrimaryVariableCodeMediator" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public PrimaryVariableCodeMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region public fields
        #endregion

        #region protected inherited methods and fields
        #endregion

        #region private fields
        #endregion

        #region constants
        #endregion

        #region properties
        #endregion

        #region public methods

        /// <summary>
        /// Subscription is complete.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            DataItemBase itemPriMdoAout = (DataItemBase)_DeviceWidget.GetItem("PrimaryMAOVariableCode");
            // These handlers are added on every AfterSubscribe, so a repeated subscribe adds
            // another pair and the label is set once per pair.
            itemPriMdoAout.DeviceValueChanged += new DataItemValueChangedEventDelegate(item_DeviceValueChanged);
            itemPriMdoAout.UserChangedDataItem += new DataItemValueChangedEventDelegate(item_UserChangedDataItem);

        }

        private void item_DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // TransmitterMode is checked too, though these handlers are attached only to the
            // PrimaryMAOVariableCode item.
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode" || eventArgs.Item.Name == "TransmitterMode")
            {
                SetLable();
            }
        }
        private void item_UserChangedDataItem(object sender, DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode" || eventArgs.Item.Name == "TransmitterMode")
            {
                SetLable();
            }
        }

        /// <summary>
        /// Handles the AfterReadItems event.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            
            if (eventArgs.ItemValueResultCollection.Contains("PrimaryMAOVariableCode"))
            {
                SetLable();
            }
        }

        /// <summary>
        /// Remote devices trigger the item value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                SetLable();
            }
        }

        /// <summary>
        /// Callback for when the user value has been changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.DataItemEventArgs"/> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Any user change on the widget resets the label, not only changes to the variable
            // code.
            SetLable();
        }
        #endregion

        #region private methods

        /// <summary>
        /// sets the analog output label according to the primary variable code
        /// </summary>
        private void SetLable()
        {

            // The label is reset only on devices without a temperature sensor and only for code 6;
            // otherwise it is left as set.
            var primaryMaoCode = Device.ReadValue<ushort>("PrimaryMAOVariableCode");
            var itemPriMdoAout = _DeviceWidget.GetControl("AnalogOutput");
            ProLinkGradientOutputWaveLabel gradientWaveLable = itemPriMdoAout as ProLinkGradientOutputWaveLabel;
            if (!Device.IsFeatureEnabled("IsWithTemperatureSensor"))
            {
                if (primaryMaoCode == 6)
                {
                    // The cast result is used without a null check, so the AnalogOutput control
                    // must be a gradient wave label.
                    gradientWaveLable.SetLabel(itemPriMdoAout.Definition.Label);
                }
            }
        }

        #endregion

    }
}
