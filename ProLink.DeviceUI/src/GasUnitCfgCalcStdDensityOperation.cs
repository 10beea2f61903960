/*
 * Checks that the reference temperature, reference pressure and specific gravity on the widget are
 * numbers other than zero, and warns the user and returns false when any of them is not.
 */
using System;
using System.Text;
using System.Windows;
using ProLink.Core;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class GasUnitCfgCalcStdDensityOperation : SequenceOperationBase, IOperation, IDisposable
    {
        #region -   Constructors   -

        public GasUnitCfgCalcStdDensityOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region -   Public Operations   -

        public override bool Execute()
        {
            GasWizardUtility wUtil = new GasWizardUtility(Device);

            //Check that ref temp, ref pressure, and specific gravity are non-zero numbers

            object refTemp = _DeviceWidget.GetValue("RefTemperature");
            object refPressure = _DeviceWidget.GetValue("RefPressure");
            object gsvSpecGrav = _DeviceWidget.GetValue("GasUnitSpecificGravity");

            double dummyValue = 0d;

            if (!Double.TryParse(refTemp.ToString(), out dummyValue) ||
                !Double.TryParse(refPressure.ToString(), out dummyValue) ||
                !Double.TryParse(gsvSpecGrav.ToString(), out dummyValue) ||
                Convert.ToDouble(refTemp) == 0d || Convert.ToDouble(refPressure) == 0d ||
                Convert.ToDouble(gsvSpecGrav) == 0d)
            {
                
                    ProlinkMessageBox.Show(ResourceProvider.GetString("CalculateStandardDensityWarning"),
                    ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    return false;
            }
            return true;
        }

        #endregion
    }
}
