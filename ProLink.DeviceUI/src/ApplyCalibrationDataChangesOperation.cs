/*
 * Writes only the pending device changes that belong to the density and flow calibration factor
 * groups, then sets the open wizard's buttons from the write result. OperationDefinition.Value
 * decides which wizard widget is stored in the wizardControl field. Hot items are filtered by the
 * two groups' control lists, DeathByStupidity is checked, and the filtered set goes through
 * WriteItemsAndClear. If the write is rejected, the user sees help for FlowCalFactor_Str10 when
 * that item is still hot, then an error box.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using ProLink.Controls;
using ProLink.Core.UI;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class ApplyCalibrationDataChangesOperation : OperationBase, IOperation
    {
        public ApplyCalibrationDataChangesOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Set again at the start of every Execute call; it is null when the context has no widget
        /// with the chosen name.
        /// </summary>
        private IDeviceWidget wizardControl;

        public override bool Execute()
        {
            // Only the exact value MVFieldReferencePointWizard selects that wizard; null or any
            // other value falls back to the baseline wizard.
            if (OperationDefinition.Value != null && OperationDefinition.Value == "MVFieldReferencePointWizard")
            {
                wizardControl = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                wizardControl = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }


            bool result = true;
            
            ItemValueCollection collectionItemsFieldCalibrationDataOnly = new ItemValueCollection();
            IProLinkControl densityCalibrationFactorsGroup = _DeviceWidget.GetControl("DensityCalibrationFactors");
            IProLinkControl flowCalibrationFactorsGroup = _DeviceWidget.GetControl("FlowCalibrationFactors");
            ItemValueCollection allHotItems = _DeviceWidget.GetHotItems();
            StatusCode res = StatusCode.Good;
            var temperatureAndPressureGroup = densityCalibrationFactorsGroup as ProLinkGroupControl;
            var temperatureGroup = flowCalibrationFactorsGroup as ProLinkGroupControl;

            // A hot item is kept when its name appears in either group's ControlList; hot items
            // outside both groups are left out of this write.
            foreach (ItemValue curItem in allHotItems)
            {
                if (temperatureAndPressureGroup.ControlList.Contains(curItem.Name) ||
                    temperatureGroup.ControlList.Contains(curItem.Name))
                {
                    collectionItemsFieldCalibrationDataOnly.Add(curItem);
                }
            }

            // When DeathByStupidity returns false, the operation stops with false before anything
            // is written.
            if (!DeathByStupidity()) return false;

            res = _DeviceWidget.WriteItemsAndClear(collectionItemsFieldCalibrationDataOnly);

            // The buttons and a false result are set only when a WizardWidget is found; otherwise
            // result stays true whatever res holds.
            if (wizardControl != null && wizardControl.Widget is WizardWidget)
            {
                WizardWidget wiz = wizardControl.Widget as WizardWidget;

                if (!StatusCode.IsGood(res))
                {
                    
                    DataItem diFCFactor10 = _DeviceWidget.GetItem("FlowCalFactor_Str10");
                    // This runs only after a failed write with FlowCalFactor_Str10 still hot. Its
                    // description and label are shown, and the help window opens in each of the
                    // two step widgets that exists and is a Widget.
                    if (diFCFactor10 != null && diFCFactor10.IsHot)
                    {
                        _DeviceWidget.ShowControlHelp(_DeviceWidget.ResourceProvider.GetString("FlowCalFactor_Str10Description"));
                        _DeviceWidget.ShowControlLabel(_DeviceWidget.ResourceProvider.GetString("FlowCalFactor_Str10"));
                        var fieldWidget = Device.Context.GetWidget("Step2EnterOrverifyWidget");
                        if (fieldWidget != null)
                        {
                            var widgetControl = fieldWidget.Widget as Widget;
                            if (widgetControl != null) widgetControl.ShowHelpWindow();
                        }
                        fieldWidget = Device.Context.GetWidget("Step2EnterOrverifyReferencePointWidget");
                        if (fieldWidget != null)
                        {
                            var widgetControl = fieldWidget.Widget as Widget;
                            if (widgetControl != null) widgetControl.ShowHelpWindow();
                        }
                    }

                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    // A false second flag keeps Next disabled after a rejection; a good write
                    // passes true there instead.
                    wiz.SetButtonState(true, false, false);
                    result = false;
                }
                else
                {
                    wiz.SetButtonState(true, true, false);
                    result = true;
                }
            }

            return result;
        }
    }
}
