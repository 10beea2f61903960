/*
 * Checks the standard density entry only when the user chose to enter it: StandardDensity must
 * then parse as a number and differ from zero, otherwise the user is told and Execute returns
 * false.
 */
using System;
using ProLink.Core;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class GasUnitCfgEnterStdDensityScreenOperation : SequenceOperationBase, IOperation, IDisposable
    {
        #region -   Constructors   -

        public GasUnitCfgEnterStdDensityScreenOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region -   Public Operations   -

        public override bool Execute()
        {
            //if Enter Gas Standard selected
            bool EnterStandardDensity = Convert.ToBoolean(_DeviceWidget.GetValue("UserEnteredStandardDensity"));

            if (EnterStandardDensity)
            {
                double dummyvar = 0;
                object GasStdDensityvalye = _DeviceWidget.GetValue("StandardDensity");
                // Text that does not parse gets the enter-a-number prompt, while a parsed zero
                // gets the separate standard-density warning; negative numbers pass both checks.
                if (!Double.TryParse(GasStdDensityvalye.ToString(), out dummyvar))
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("EnterANumber"),
                    ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    return false;
                }
                if (Convert.ToDouble(GasStdDensityvalye) == 0)
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("StandardDensityWarning"),
                           ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    return false;
                }
            }           

            // When UserEnteredStandardDensity is false the value is not inspected and the step
            // always succeeds.
            return true;
        }

        #endregion
    }
}
