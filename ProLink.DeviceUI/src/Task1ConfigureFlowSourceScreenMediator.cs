/*
 * Mediator for the flow-source task screen that adds nothing to WidgetMediatorBase: the
 * constructor forwards its arguments and InitializeSubscription only calls the base version.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;



namespace ProLink.DeviceUI
{
    class Task1ConfigureFlowSourceScreenMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor
    
        public Task1ConfigureFlowSourceScreenMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
        #endregion Constructor
    }
}
