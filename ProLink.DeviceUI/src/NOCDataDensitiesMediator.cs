using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Methods available for this class:
    /// - (IDeviceWidget) _DeviceWidget to access the device proxy object.
    /// - (DataItemList) _DeviceWidget.ItemList to access all the data items shown in the widget.
    /// - (Device) Device proxy which abstracts all the properties and methods available for this device and
    /// - (DeviceManager) DeviceManager proxy which abstracts all the properties and methods used to manage the device.
    ///   IMPORTANT NOTE: Any method available for this class will take into effect immediately i.e. no more commitment is necessary.
    /// See ProlinkContol's public members to be used to manipulate the dataitems on the HMI:
    /// - SetControlValue                                                    
    /// - SetControlState  
    /// - SetControlVisibility
    /// Any other actions should be induced through the write(item) method available for this class. 
    /// </summary>
    [WidgetMediator("ANOC-DD-A-01-xx-xx-xx-xxx-001-R050")]
    internal class NOCDataDensitiesMediator : WidgetMediatorBase
    {
        #region Constructors And Destructors

        public NOCDataDensitiesMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region IWidgetMediator Members

       
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Occurs after reading all subscribed items from the device.
        /// Widget can use this method to display actual device/process 
        /// values read from the device, to provide notification or alert, 
        /// to log events, etc.
        /// </summary>        
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The value read here is not used afterwards; the call only causes one extra device
            // read per read cycle.
            var wellCfgIndex = Device.ReadValue<int>("WellCfgIndex");

            // Enables the PressureFactors group only when pressure compensation is true, and the
            // Wells group only when well test mode is true.
            _DeviceWidget.EnableOrDisableGroupsIfValueEqualsTo<bool>("EnablePressureCompForDensityCalculations", true, "PressureFactors");
            _DeviceWidget.EnableOrDisableGroupsIfValueEqualsTo<bool>("EnableWellTestMode", true, "Wells");

            // The gas meter density field can be edited only when the gas meter is enabled.
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<bool>("EnableGasMeter", true, "GasDensityGasMeter");
        }


        /// <summary>
        /// Occurs when widget user changes any of the values associated with any
        /// one of the device data items shown in the widget. After which, widget
        /// enters into a "tentative" mode. Widget should not commit this 
        /// changed value until the WidgetUI user has indicated so by pressing
        /// a commit/ok button e.g. Widget should perform validation and display
        /// any validation issues, if needed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.DataItemEventArgs"/> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }

        #endregion
    }
}
