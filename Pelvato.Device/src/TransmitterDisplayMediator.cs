using System;
using ResultCode = ProLink.Core.StatusCode;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using NLog;

namespace Pelvato.Device 
{
    internal class TransmitterDisplayMediator: WidgetMediatorBase, IWidgetMediator, IDisposable
    {     

        private static readonly NLog.Logger log = LogManager.GetCurrentClassLogger();

        #region Constructor

        public TransmitterDisplayMediator(string name, 
            IDeviceWidget dataConfiguration, 
            WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Overriden Methods        

        /// <summary>
        /// BeforeReadItems method will be called before initiating the acquisition of current item values form the device.
        /// <para>
        /// The read cycle is initiated by writing the language variable, so that the correct language value gets updated in the UI.
        /// </para>
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            // Writing the language variable starts the read cycle, so the screen shows the text in
            // the right language; if the write fails it is only logged and the read continues.
            ResultCode result = this.Device.Write("loi_lang", 0);
            if (StatusCode.IsGood(result) == false)
            {
                log.Error("Exception captured in TransmitterDisplayMediator:: BeforeReadItems(): Failed to set language");
            }
            
        }
        #endregion
    }
}
