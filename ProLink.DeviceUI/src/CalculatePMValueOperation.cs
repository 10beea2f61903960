/*
 * Derives PM settings from a helper and stages them on the widget with SetValue and SetHotItem.
 * Execute builds a PMCalculationHelper on each run and compares the derived CTL table code,
 * temperature unit, density unit and reference temperature with the current ones. After any
 * warning the user accepts, it sets each differing value and marks it hot, clearing the hot flag
 * where derived and current match. It returns false when the derived temperature unit is neither
 * 32 nor 33, when APIReferenceTemp is missing, or when the user cancels a warning.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation Definition - 'CMCoefficientsComboAction'
    /// Function - Retrieve Generated CM  Coefficients values
    /// </summary>

    public class CalculatePMValueOperation : OperationBase, IOperation
    {
        private PMCalculationHelper calManager;
        public CalculatePMValueOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// This method calculates PM coefficients and writes the same to device
        /// </summary>
        public override bool Execute()
        {
            // The helper is rebuilt on every Execute and given the current Device before any of
            // its Get or Derive calls run.
            calManager = new PMCalculationHelper(_DeviceWidget);
            calManager.Device = Device;
            // With no hot item from the Screen source there is nothing to recalculate, and that
            // counts as success.
            if (_DeviceWidget.GetHotItemsBySource("Screen").Count == 0)
                return true;
            
            // The derived CTL code feeds the other derivations below: the temperature unit,
            // reference temperature and density unit are all derived from it.
            int tempCTLCode = calManager.DeriveCTLCode();
            int curCTLCode = calManager.GetCTLCode();
            
            int tempTempUnitCode = calManager.DeriveTempUnitCode(tempCTLCode);
            bool isTUnitMatching = false;
            // Only derived unit codes 32 and 33 are accepted; any other code shows an information
            // box and aborts with false before anything is staged.
            if (tempTempUnitCode == 32 || tempTempUnitCode == 33)
                isTUnitMatching = true;
            
            if (isTUnitMatching == false)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("ChangingTempUnitInfoMessage"),
                    ResourceProvider.GetString("PMCaption"),
                    MessageBoxButtons.Ok,
                    MessageBoxImage.Asterisk);
                return false;
            }
            
            int curTUnitCode = calManager.GetTempUnitCode();
            double tempTempValue;
            var refTemp = _DeviceWidget.GetItem("APIReferenceTemp");
            if (refTemp == null)
                return false;
            
            // A reference temperature the user already edited (hot) becomes the target as it is;
            // otherwise the value derived from the CTL code is used.
            if (refTemp.IsHot)
                tempTempValue = Convert.ToDouble(refTemp.Value);
            else
                tempTempValue = calManager.DeriveRefTemp(tempCTLCode);
            
            double curTempValue = calManager.GetRefTemp();
            int tempDUnitCode = calManager.DeriveDensityUnitCode(tempCTLCode);
            int curDUnitCode = calManager.GetDensityUnitCode();
            // At most one warning is shown: the combined one when both units change, otherwise the
            // one for whichever unit changes. For example, current temperature unit 32 against
            // derived 33, with equal density units, shows only the temperature warning.
            if (curTUnitCode != tempTempUnitCode && curDUnitCode != tempDUnitCode)
            {
                var msgResult = ProlinkMessageBox.Show(ResourceProvider.GetString("WarningMessageforDensityAndTemprature"),
                    ResourceProvider.GetString("PMCaption"),
                    MessageBoxButtons.OkCancel,
                    MessageBoxImage.Warning);
                if (msgResult == MessageBoxResults.No || msgResult == MessageBoxResults.Cancel)
                    return false;
            }
            else if (curTUnitCode != tempTempUnitCode)
            {
                var msgResult = ProlinkMessageBox.Show(ResourceProvider.GetString("WarningMessageforTemperature"),
                    ResourceProvider.GetString("PMCaption"),
                    MessageBoxButtons.OkCancel,
                    MessageBoxImage.Warning);
                if (msgResult == MessageBoxResults.No || msgResult == MessageBoxResults.Cancel)
                    return false;
            }
            else if (curDUnitCode != tempDUnitCode)
            {
                var msgResult = ProlinkMessageBox.Show(ResourceProvider.GetString("WarningMessageforDensity"),
                    ResourceProvider.GetString("PMCaption"),
                    MessageBoxButtons.OkCancel,
                    MessageBoxImage.Warning);
                if (msgResult == MessageBoxResults.No || msgResult == MessageBoxResults.Cancel)
                    return false;
            }
            // Each unit item is set and marked hot only when its derived value differs from the
            // current one; an unchanged item has its hot flag cleared.
            if (curTUnitCode != tempTempUnitCode)
            {
                _DeviceWidget.SetValue("TemperatureUnitCode", tempTempUnitCode);
                _DeviceWidget.SetHotItem("TemperatureUnitCode");
            }
            else
            {
                _DeviceWidget.ClearHotItem("TemperatureUnitCode");
            }
            if (curDUnitCode != tempDUnitCode)
            {
                _DeviceWidget.SetValue("DensityUnitCode", tempDUnitCode);
                _DeviceWidget.SetHotItem("DensityUnitCode");
            }
            else
            {
                _DeviceWidget.ClearHotItem("DensityUnitCode");
            }
            // A user-edited reference temperature is never overwritten, and its hot flag is
            // kept.
            if (curTempValue != tempTempValue && !refTemp.IsHot)
            {
                _DeviceWidget.SetValue("APIReferenceTemp", tempTempValue);
                _DeviceWidget.SetHotItem("APIReferenceTemp");
            }
            else if (!refTemp.IsHot)
            {
                _DeviceWidget.ClearHotItem("APIReferenceTemp");
            }
            // The CTL table type is staged the same way, by comparing the derived code with the
            // current one.
            if (tempCTLCode != curCTLCode)
            {
                _DeviceWidget.SetValue("API2540CTLTableType", tempCTLCode);
                _DeviceWidget.SetHotItem("API2540CTLTableType");
            }
            else
            {
                _DeviceWidget.ClearHotItem("API2540CTLTableType");
            }

            return true;
        }
    }
}
