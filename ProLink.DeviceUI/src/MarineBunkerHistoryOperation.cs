/*
 * The operation succeeds when OperationDefinition.Value can be read; any exception from that read
 * is logged through NLog and Execute returns false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;
using System;

namespace ProLink.DeviceUI
{
    public class MarineBunkerHistoryOperation : OperationBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public MarineBunkerHistoryOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override Boolean Execute()
        {
            try
            {
                var enumvalues = OperationDefinition.Value;
            }
            catch (Exception e)
            {
                log.Error(e);
                return false;
            }
            return true;
        }       
    }
}
