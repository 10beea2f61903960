/*
 * Mediator class deriving from WidgetMediatorBase whose constructor and AfterReadItems override
 * both pass straight through to the base class, so read results are handled exactly as the base
 * handles them.
 */
using System.Threading;

using log4net;

using ProLink.Core.Client;
using ProLink.Core;
using GALRAVIO.Device;

namespace Pelvato.Device
{
    public class AutoZeroMediator : ProLink.DeviceUI.WidgetMediatorBase, IWidgetMediator
    {
        private static readonly log4net.ILog log = LogManager.GetLogger(typeof(AutoZeroMediator));
        /// <summary>
        /// Static, so this one counter is shared by every AutoZeroMediator instance rather than
        /// kept per widget.
        /// </summary>
        private static int AutoZeroCount = 0;
        private Thread thread;
        
        public AutoZeroMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
        : base(name, dataConfiguration, widgetDefinition)
        {
            
        }
 
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }
    }
}
