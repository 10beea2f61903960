/*
 * Widget mediator with no behaviour of its own: construction and subscription setup go straight to
 * WidgetMediatorBase, and every other event is left to the base class.
 */
using System.Windows;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Controls;



namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator for providing load device data functionality
    /// </summary>
    public class LoadDeviceDataMediator : WidgetMediatorBase
    {
        #region Constructors

        public LoadDeviceDataMediator(string name,
                                                 IDeviceWidget dataConfiguration,
                                                 WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion
        #region IWidgetMediator Members
        /// <summary>
        /// Only delegates to the base, so removing this override would not change behaviour.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
      
      
        #endregion 

    }

   }
