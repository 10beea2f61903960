/*
 * Writes the edited ("hot") items of an analog output property grid, with an extra step when the
 * variable code item holds 164 or 165. In that case, if SpecialViscosityUnit has been edited, the
 * code reads DEN_ReferredViscMethod and MatrixDataUnit from the device to pick which viscosity
 * units item gets the unit value. It then writes the variable code (if edited) followed by the
 * unit, and stops with an error box on any rejection. Otherwise, and after a successful unit
 * write, Screen-sourced hot items are cleared and the inherited write runs. The two classes share
 * this logic and differ only in the variable code item they read and write.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Primary variant: the variable code is read from and written to PrimaryMAOVariableCode.
    /// </summary>
    public class AnalogOutputPropertyGridWriteHotItemsOperation : WriteHotItemsOperation
    {
        public AnalogOutputPropertyGridWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        { }

        /// <summary>
        /// Returns true when nothing is hot. Returns false when DeathByStupidity fails or the
        /// device rejects the code or unit write. Otherwise it returns whatever the inherited
        /// Execute returns.
        /// </summary>
        public override bool Execute()
        {
            ItemValueCollection hotitems = _DeviceWidget.GetHotItems();
            ItemValueCollection screenHotitems = _DeviceWidget.GetHotItemsBySource("Screen");

            // Both the full and the Screen-only hot collections must be empty to skip. One hot
            // item from either source is enough to go on.
            if (hotitems.Count == 0 && screenHotitems.Count == 0)
            {
                return true;
            }

            // A false result here aborts before any device read or write.
            if (!DeathByStupidity())
            {
                return false;
            }

            EnumDataItem varCodedataItem = _DeviceWidget.GetItem("PrimaryMAOVariableCode") as EnumDataItem;
            String unitName = string.Empty;
            // The value is compared as a 16-bit integer, so any other code, such as 20, skips the
            // viscosity step and goes straight to clearing and the inherited write.
            if (Convert.ToInt16(varCodedataItem.Value) == 164 || Convert.ToInt16(varCodedataItem.Value) == 165)
            {
                EnumDataItem varUnitdataItem = _DeviceWidget.GetItem("SpecialViscosityUnit") as EnumDataItem;
                // An unedited unit item means no viscosity write here, even when the code is 164
                // or 165.
                if (varUnitdataItem.IsHot)
                {
                    // Target choice: method 2 with MatrixDataUnit 163 gives
                    // DEN_KinematicViscosityUnits, method 2 with any other unit (say 170) gives
                    // DEN_DynamicViscosityUnits, and any method other than 2 gives
                    // DEN_KinematicViscosityUnits.
                    int viscosityCalculationMethod = Device.ReadValue<int>("DEN_ReferredViscMethod", new OperationContext(IOPriority.Normal));
                    if (viscosityCalculationMethod == 2)
                    {
                        int viscosityUnit = Device.ReadValue<int>("MatrixDataUnit", new OperationContext(IOPriority.Normal));
                        if (viscosityUnit == 163)
                        {
                            unitName = "DEN_KinematicViscosityUnits";
                        }
                        else
                        {
                            unitName = "DEN_DynamicViscosityUnits";
                        }
                    }
                    else
                    {
                        unitName = "DEN_KinematicViscosityUnits";
                    }

                    // Starting at Good lets the unit write go ahead when the variable code was not
                    // edited. When it was edited, the unit is written only after the code write
                    // succeeds.
                    StatusCode statuscode = StatusCode.Good;
                    if (varCodedataItem.IsHot)
                    {
                        statuscode = Device.Write("PrimaryMAOVariableCode", varCodedataItem.Value);
                    }
                    if (StatusCode.IsGood(statuscode))
                    {
                        statuscode = Device.Write(unitName, varUnitdataItem.Value);
                    }
                    // The message joins the rejection text, the device's write-protection text and
                    // the current time. The method returns before Screen hot items are cleared, so
                    // they stay pending.
                    if (!StatusCode.IsGood(statuscode))
                    {   
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                               _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                                               DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
            }

            _DeviceWidget.ClearHotItemsBySource("Screen");
            return base.Execute();
        }
    }

    /// <summary>
    /// Secondary variant: identical steps keyed on SecondaryVariableCodeHART instead of the primary
    /// variable code item.
    /// </summary>
    public class AnalogOutputSecondaryPropertyGridWriteHotItemsOperation : WriteHotItemsOperation
    {
        public AnalogOutputSecondaryPropertyGridWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        { }

        public override bool Execute()
        {
            ItemValueCollection hotitems = _DeviceWidget.GetHotItems();
            ItemValueCollection screenHotitems = _DeviceWidget.GetHotItemsBySource("Screen");

            if (hotitems.Count == 0 && screenHotitems.Count == 0)
            {
                return true;
            }

            if (!DeathByStupidity())
            {
                return false;
            }

            EnumDataItem varCodedataItem = _DeviceWidget.GetItem("SecondaryVariableCodeHART") as EnumDataItem;
            String unitName = string.Empty;
            if (Convert.ToInt16(varCodedataItem.Value) == 164 || Convert.ToInt16(varCodedataItem.Value) == 165)
            {
                EnumDataItem varUnitdataItem = _DeviceWidget.GetItem("SpecialViscosityUnit") as EnumDataItem;
                if (varUnitdataItem.IsHot)
                {
                    int viscosityCalculationMethod = Device.ReadValue<int>("DEN_ReferredViscMethod", new OperationContext(IOPriority.Normal));
                    if (viscosityCalculationMethod == 2)
                    {
                        int viscosityUnit = Device.ReadValue<int>("MatrixDataUnit", new OperationContext(IOPriority.Normal));
                        if (viscosityUnit == 163)
                        {
                            unitName = "DEN_KinematicViscosityUnits";
                        }
                        else
                        {
                            unitName = "DEN_DynamicViscosityUnits";
                        }
                    }
                    else
                    {
                        unitName = "DEN_KinematicViscosityUnits";
                    }

                    StatusCode statuscode = StatusCode.Good;
                    if (varCodedataItem.IsHot)
                    {
                        statuscode = Device.Write("SecondaryVariableCodeHART", varCodedataItem.Value);
                    }
                    if (StatusCode.IsGood(statuscode))
                    {
                        statuscode = Device.Write(unitName, varUnitdataItem.Value);
                    }
                    if (!StatusCode.IsGood(statuscode))
                    {   
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                               _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                                               DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
            }

            _DeviceWidget.ClearHotItemsBySource("Screen");
            return base.Execute();
        }
    }
}
