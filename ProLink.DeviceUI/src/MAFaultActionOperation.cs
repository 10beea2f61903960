/*
 * Chooses and launches the fault action sequence that matches the device's output channel
 * assignments. Channels B and C are each tested for a frequency output and for a discrete output,
 * and device type code 65 counts as having both. Any exception is logged at debug level, including
 * the null reference raised when Device is not a GALRAVIODevice, and Execute still returns true.
 */
using GALRAVIO.Device;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    class MAFaultActionOperation : SequenceOperationBase
    {
        public readonly Logger log = LogManager.GetCurrentClassLogger();
        public MAFaultActionOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            try
            {
                var d = Device as GALRAVIODevice;
                var deviceType = d.Identity.DeviceTypeCode;
                bool hasChannelBAnchannelF1Assignment = false;
                bool hasDOChannelAssignment = false;
                if (deviceType == 65 || d.GetChannelBAssignment() == (int)ChannelAssignment.FrequencyOutput || d.GetChannelCAssignment() == (int)ChannelAssignment.FrequencyOutput)
                {
                    hasChannelBAnchannelF1Assignment = true;
                }
                if (deviceType == 65 || d.GetChannelBAssignment() == (int)ChannelAssignment.DiscreteOutput || d.GetChannelCAssignment() == (int)ChannelAssignment.DiscreteOutput)
                {
                    hasDOChannelAssignment = true;
                }

                // A device with both outputs gets DOFOFaultActionSequence, and one with frequency
                // output only gets FOFaultActionSequence. One with discrete output only gets
                // DOFaultActionSequence, except type codes 41, 39 and 37, which get
                // DiscretOPFaultActionSequence. A device with neither output launches no sequence.
                if (hasChannelBAnchannelF1Assignment == true && hasDOChannelAssignment == true)
                {
                    this.LaunchSequence("DOFOFaultActionSequence");
                }
                else if (hasChannelBAnchannelF1Assignment == true && hasDOChannelAssignment == false)
                {
                    this.LaunchSequence("FOFaultActionSequence");
                }
                else if (deviceType != 41 && deviceType != 39 && deviceType != 37 && hasDOChannelAssignment == true)
                {
                    this.LaunchSequence("DOFaultActionSequence");
                }
                else if(hasDOChannelAssignment)
                {
                    this.LaunchSequence("DiscretOPFaultActionSequence");
                }
            }
            catch (Exception ex)
            {
                log.Debug("Error occured while launching fault action screen", ex);
            }
            return true;
        }
    }
}
