using System;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Description of SensorConfigurationMediator_8600D.
    /// </summary>
    internal class SensorConfigurationMediator_8600D
    : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region constructors and destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SensorConfigurationMediator_8600D" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public SensorConfigurationMediator_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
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
        /// Handles the AfterReadItems event.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // After every read both pipe fields are unlocked again, undoing any lock left from a
            // pending edit.
            _DeviceWidget.EnableItems(new string[] { "pipeIdUnits", "pipeId" });
        }

        /// <summary>
        /// Remote device trigger 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "TransmitterMode")
            {

                // Both enumerations are fetched up front; mode 1 selects the list with the
                // temperature sensor and every other mode the one without.
                var processFlutdItem = Device.NDDADeviceConfiguration.GetEnumeration("processFluidEnumerationWithTempSensor");
                var noProcessFlutdItem = Device.NDDADeviceConfiguration.GetEnumeration("processFluidEnumerationWithOutTempSensor");
                ProLink.Core.Client.EnumDataItem itemForWithW = _DeviceWidget.GetItem("ProcessFluid") as ProLink.Core.Client.EnumDataItem;
                //check for case relolve clash where we dont have selction between wwith temp and wo temp so handle that.
                if (eventArgs.Item.Value != null)
                {
                    if (Convert.ToInt16(eventArgs.Item.Value) == 1)
                    {
                        // The existing choices are removed first so the new enumeration replaces
                        // them rather than adding to them.
                        itemForWithW.RemoveAllEnumItems();
                        itemForWithW.AttachEnumeration(processFlutdItem);
                    }
                    else
                    {
                        itemForWithW.RemoveAllEnumItems();
                        itemForWithW.AttachEnumeration(noProcessFlutdItem);
                    }
                }
            }
        }


        /// <summary>
        /// the value has been changed 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Pipe ID and its units are edited one at a time: while one has an unsent (hot) value
            // the other is disabled, and it is enabled again once the value is no longer hot.
            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "pipeId":
                        _DeviceWidget.DisableItem("pipeIdUnits");
                        break;

                    case "pipeIdUnits":
                        _DeviceWidget.DisableItem("pipeId");
                        break;
                }
            }
            else
            {
                switch (eventArgs.Item.Name)
                {
                    case "pipeId":
                        _DeviceWidget.EnableItem("pipeIdUnits");
                        break;

                    case "pipeIdUnits":
                        _DeviceWidget.EnableItem("pipeId");
                        break;
                }
            }


        }
        #endregion

        #region private methods
        #endregion

    }
}
