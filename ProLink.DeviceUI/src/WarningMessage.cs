/*
 * Checks whether any digital-input action checkbox of either input is hot and, if one is, calls
 * DeathByStupidity to decide the result. The map holds both the CHKDI2 and CHKDIA checkbox names,
 * but Execute reads only its keys. The first hot checkbox settles the outcome: true from
 * DeathByStupidity gives true, and false gives false.
 */
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class WarningMessage : OperationBase
    {
        /// <summary>
        /// The CHKDI2 entries are added before the CHKDIA ones. The values, which are device item
        /// names, are never read by Execute.
        /// </summary>
        private readonly Dictionary<string, string> _InputVariable;
        public WarningMessage(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            _InputVariable = new Dictionary<string, string>();
            _InputVariable.Add("CHKDI2StartSensorZero", "DIAStartSensorZero");
            _InputVariable.Add("CHKDI2StartStopAllTotalization", "DIAStartStopAllTotalization");
            _InputVariable.Add("CHKDI2ResetMassTotal", "DIAResetMassTotal");
            _InputVariable.Add("CHKDI2ResetVolumeTotal", "DIAResetVolumeTotal");
            _InputVariable.Add("CHKDI2ResetGasStdVolumeTotal", "DIAResetGasStdVolumeTotal");
            _InputVariable.Add("CHKDI2ResetAllTotals", "DIAResetAllTotals");
            _InputVariable.Add("CHKDI2ResetAPIRefStdVolumeTotal", "DIAResetAPIRefStdVolumeTotal");
            _InputVariable.Add("CHKDI2ResetEDNetMassTotal", "DIAResetEDNetMassTotal");
            _InputVariable.Add("CHKDI2ResetEDRefCorrectedVolumeTotal", "DIAResetEDRefCorrectedVolumeTotal");
            _InputVariable.Add("CHKDI2IncrementCurrentEDCurve", "DIAIncrementCurrentEDCurve");
            _InputVariable.Add("CHKDI2ResetEDNetVolumeTotal", "DIAResetEDNetVolumeTotal");
            _InputVariable.Add("CHKDIAStartSensorZero", "DIAStartSensorZero");
            _InputVariable.Add("CHKDIAStartStopAllTotalization", "DIAStartStopAllTotalization");
            _InputVariable.Add("CHKDIAResetMassTotal", "DIAResetMassTotal");
            _InputVariable.Add("CHKDIAResetVolumeTotal", "DIAResetVolumeTotal");
            _InputVariable.Add("CHKDIAResetGasStdVolumeTotal", "DIAResetGasStdVolumeTotal");
            _InputVariable.Add("CHKDIAResetAllTotals", "DIAResetAllTotals");
            _InputVariable.Add("CHKDIAResetAPIRefStdVolumeTotal", "DIAResetAPIRefStdVolumeTotal");
            _InputVariable.Add("CHKDIAIncrementCurrentEDCurve", "DIAIncrementCurrentEDCurve");
            _InputVariable.Add("CHKDIAResetEDRefCorrectedVolumeTotal", "DIAResetEDRefCorrectedVolumeTotal");
            _InputVariable.Add("CHKDIAResetEDNetMassTotal", "DIAResetEDNetMassTotal");
            _InputVariable.Add("CHKDIAResetEDNetVolumeTotal", "DIAResetEDNetVolumeTotal");
        }

        public override bool Execute()
        {
            foreach (var item in _InputVariable)
            {
                var dataItemChk = _DeviceWidget.GetItem(item.Key);
                // A checkbox name the widget does not define gives null and is skipped instead of
                // failing.
                if (dataItemChk != null && dataItemChk.IsHot)
                {
                    // Only the first hot checkbox gets here. True breaks the loop and returns
                    // true, false returns false at once, so DeathByStupidity runs at most once per
                    // Execute.
                    if (DeathByStupidity())
                    {
                        break;
                    }
                    return false;
                }
            }
            // Also the result when no checkbox is hot, in which case DeathByStupidity is never
            // called.
            return true;
        }
    }
}
