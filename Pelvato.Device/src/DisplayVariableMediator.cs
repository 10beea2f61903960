/*
 * Mediates a display variable widget. Both of its overrides only forward to the base class, so
 * every behaviour of this widget comes from WidgetMediatorBase.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    internal class DisplayVariableMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor

        public DisplayVariableMediator(string name,
            IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region Methods

        #region Overriden Methods

        /// <summary>
        /// Behaves exactly like the base; adding logic here would affect only this widget's device
        /// value changes.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }
        #endregion

        #endregion
    }
}
