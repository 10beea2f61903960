#region "File Description"

/**
    @file
    @brief

   This file defines the GasUnitConfiguratorStartMediator and its members.
 */

#endregion
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{    
	/// <summary>
	/// This class acts as the Mediator for the Gas_Unit_Configurator_Start_Up widget.
	/// </summary>
    public class GasUnitConfiguratorStartMediator : WidgetMediatorBase, IWidgetMediator
    {
        #region public constructor/destructor

        /// <summary>
        /// Desinging the Gas_Unit_Configurator_Start_Up widget.
        /// </summary>
        /// <param name="name">Variable name.</param>
        /// <param name="dataConfiguration">Defining the DataConfiguration for the Mediator.</param>
        /// <param name="widgetDefinition">Designing the WidgetDefinition for the Mediator.</param>
        public GasUnitConfiguratorStartMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion
        
        #region public methods

        /// <summary>
        /// Initializes the subscription for the service items of the module.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Set after base setup so the units-type selection starts cleared each time the
            // subscription is initialized.
            _DeviceWidget.SetValue("SelectUnitsType", false);
        }

        /// <summary>
        /// Calls whenever the widget is be activated.
        /// </summary>
        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();
        }

        /// <summary>
        /// Calls whenever the widget is be deactivated.
        /// </summary>
        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            // Called after the base deactivate, so the item values are re-read once the widget is
            // no longer active.
            UpdatetoWorkItems();
        }

        /// <summary>
        /// Get invoked after reading the current value of the dataitem.
        /// </summary>
        /// <param name="source">source object.</param>
        /// <param name="eventArgs">ResultValueItemseventArgs type.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Runs after the base has processed the read results, so the items hold the newly read
            // values.
            UpdatetoWorkItems();
        }

        /// <summary>
        /// Calls whenever a user changes the value of the data item. 
        /// This method validates the user value and passes the item to the device view for updating the value.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="eventArgs">DataItemEventArgs type.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Runs after the base has validated and forwarded the user change.
            UpdatetoWorkItems();
        }

        #endregion

        #region internal/private functions

        /// <summary>
        /// Updating the data to workitems
        /// </summary>
        private void UpdatetoWorkItems()
        {
            // The returned collection is discarded; the call is kept only for what it does on the
            // widget.
            _DeviceWidget.GetAllItemValueCollection();
            DataItem BaseTimeUnitForSpecialMassUnit = _DeviceWidget.GetItem("BaseTimeUnitForSpecialMassUnit");
            if (BaseTimeUnitForSpecialMassUnit != null)
            {
                object currentValue = BaseTimeUnitForSpecialMassUnit.Value;                
            }
        }

        #endregion        
    }
}
