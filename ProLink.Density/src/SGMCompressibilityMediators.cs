/*
 * Manages the compressibility section of a gas density widget. This covers which calculation types
 * the type selector offers, which specific gravity item is shown for the active calibration,
 * whether the H2 source group appears, and whether the calculated or the user-defined
 * compressibility is shown. Initialize and DeviceValueChanged attach a list of choices to the
 * calculation-type item through CompressibilityEnumItems. The list is chosen from the
 * SGMDeviceSelect value, or is the full list in simulation and offline mode. AfterReadItems,
 * UserValueChanged and DeviceValueChanged each reapply the enable/disable layout from
 * EnableCompressibilityCalculation, so the layout follows reads, user edits and device changes
 * alike.
 */
using System;
using System.Text;
using ProLink.Core.Client;
using System.Windows;
using ProLink.Core;
using ProLink.MessageBox;
using ProLink.Controls;
using ProLink.DeviceUI;
using ProLink.Core;


namespace ProLink.Density
{
    /// <summary>
    /// Holds no state of its own; each event derives its decisions again from the widget's items
    /// and the device's feature flags.
    /// </summary>
    public class SGMCompressibilityMediators : WidgetMediatorBase
    {
        #region Constructor
        public SGMCompressibilityMediators(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Event handler
        /// <summary>
        /// Calls base.Initialize first. The calculation-type item is then fetched and, if it is an
        /// EnumDataItem, given its list of choices.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // In simulation with the relative density feature, GERG88 is written to the device as
            // the calculation type before the list is attached.
            if (this.Device.IsFeatureEnabled("IsSimulation") && this.Device.IsFeatureEnabled("IsOrionRelativeDensity"))
            {
                Device.Write("DEN_GasCompressibilityCalcType", (int)CompressibilityType.GERG88);
            }
            // The as-cast yields null when the item is missing or is not an EnumDataItem, and then
            // no list is attached.
            EnumDataItem dataItem = this._DeviceWidget.GetItem("DEN_GasCompressibilityCalcType") as EnumDataItem;

            if (dataItem != null)
            {
                CompressibilityEnumItems(dataItem);
            }
        }
        /// <summary>
        /// Method for Reading Value
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The per-calibration specific gravity items are handled only for the specific
            // gravity, molecular weight or relative density features, and only from software
            // revision 17 up. Otherwise these items are left as they are.
            if (this.Device.IsFeatureEnabled("IsOrionSpecificGravity") || this.Device.IsFeatureEnabled("IsOrionMolecularWeight") || this.Device.IsFeatureEnabled("IsOrionRelativeDensity"))
            {
                if (((ProLink.Core.Device)this.Device).Identity.SoftwareRevision >= 17)
                {
                    DataItem activeCal = this._DeviceWidget.GetItem("ActiveCalibration");
                    if (activeCal != null && activeCal.Value != null)
                    {
                        // One of the four SG items is shown for the active calibration point and
                        // the other three are hidden. One shows DEN_GasSG, and Two to Four show
                        // the matching range item. Any other value changes nothing.
                        if (Convert.ToInt32(activeCal.Value) == (int)CalibrationPoint.One)
                        {
                            this._DeviceWidget.ShowItem("DEN_GasSG");
                            this._DeviceWidget.HideItem("SpecificGravityforCalibrationRange2");
                            this._DeviceWidget.HideItem("SpecificGravityforCalibrationRange3");
                            this._DeviceWidget.HideItem("SpecificGravityforCalibrationRange4");
                        }
                        else if (Convert.ToInt32(activeCal.Value) == (int)CalibrationPoint.Two)
                        {
                            this._DeviceWidget.ShowItem("SpecificGravityforCalibrationRange2");
                            this._DeviceWidget.HideItem("SpecificGravityforCalibrationRange3");
                            this._DeviceWidget.HideItem("SpecificGravityforCalibrationRange4");
                            this._DeviceWidget.HideItem("DEN_GasSG");
                        }
                        else if (Convert.ToInt32(activeCal.Value) == (int)CalibrationPoint.Three)
                        {
                            this._DeviceWidget.ShowItem("SpecificGravityforCalibrationRange3");
                            this._DeviceWidget.HideItem("SpecificGravityforCalibrationRange4");
                            this._DeviceWidget.HideItem("DEN_GasSG");
                            this._DeviceWidget.HideItem("SpecificGravityforCalibrationRange2");
                        }
                        else if (Convert.ToInt32(activeCal.Value) == (int)CalibrationPoint.Four)
                        {
                            this._DeviceWidget.ShowItem("SpecificGravityforCalibrationRange4");
                            this._DeviceWidget.HideItem("SpecificGravityforCalibrationRange3");
                            this._DeviceWidget.HideItem("DEN_GasSG");
                            this._DeviceWidget.HideItem("SpecificGravityforCalibrationRange2");
                        }
                    }
                }

            }

            // The H2 source group is shown only for GERG88 when the specific gravity feature is
            // off. Any other type, or GERG88 with that feature on, hides it. A missing item or a
            // null value changes nothing.
            DataItem dataItem = this._DeviceWidget.GetItem("DEN_GasCompressibilityCalcType");
            if (dataItem != null && dataItem.Value != null)
            {
                if (Convert.ToInt16(dataItem.Value) == (int)CompressibilityType.GERG88 && !this.Device.IsFeatureEnabled("IsOrionSpecificGravity"))
                {
                    this._DeviceWidget.ShowGroup("PercentH2SourceGroup");
                }
                else
                {
                    this._DeviceWidget.HideGroup("PercentH2SourceGroup");
                }
            }

            // When the calculation is disabled, the user-defined value is shown and the base
            // compressibility becomes editable, while the calculation type is locked. Any other
            // value does the reverse, and a missing item or a null value leaves the layout as it
            // is.
            DataItem EnableCompressibilityCalculation = this._DeviceWidget.GetItem("EnableCompressibilityCalculation");
            if (EnableCompressibilityCalculation != null && EnableCompressibilityCalculation.Value != null)
            {

                if (Convert.ToInt16(EnableCompressibilityCalculation.Value) == (int)EnableType.Disable)
                {
                    this._DeviceWidget.HideItem("DEN_Compressibility");
                    this._DeviceWidget.ShowItem("UserDefinedCompressibility");
                    this._DeviceWidget.EnableItem("DEN_BaseCompressibility");
                    this._DeviceWidget.DisableItem("DEN_GasCompressibilityCalcType");
                }
                else
                {
                    this._DeviceWidget.ShowItem("DEN_Compressibility");
                    this._DeviceWidget.HideItem("UserDefinedCompressibility");
                    this._DeviceWidget.DisableItem("DEN_BaseCompressibility");
                    this._DeviceWidget.EnableItem("DEN_GasCompressibilityCalcType");
                }
            }
        }
        /// <summary>
        /// notified by the device when the item value has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // The notes appear only when the calculation-type item itself changed and is hot, so
            // changes to other items never show a message box.
            if (eventArgs.Item.Name == "DEN_GasCompressibilityCalcType" && eventArgs.Item.IsHot)
            {
                // AGANX19Mod3 and GERG88 each have their own note, with text and caption taken
                // from the device's resource provider. Other types show no note.
                if (Convert.ToInt16(eventArgs.Item.Value) == (int)CompressibilityType.AGANX19Mod3)
                {
                    MessageBox.ProlinkMessageBox.Show(this.Device.Context.ResourceProvider.GetString("AGANX19Mod3Note"), this.Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                }

                if (Convert.ToInt16(eventArgs.Item.Value) == (int)CompressibilityType.GERG88)
                {
                    MessageBox.ProlinkMessageBox.Show(this.Device.Context.ResourceProvider.GetString("SGERG88Note"), this.Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                }
            }

            // The layout is reapplied after every user change, not only after changes to
            // EnableCompressibilityCalculation, using the same rules as AfterReadItems.
            DataItem EnableCompressibilityCalculation = this._DeviceWidget.GetItem("EnableCompressibilityCalculation");
            if (EnableCompressibilityCalculation != null && EnableCompressibilityCalculation.Value != null)
            {

                if (Convert.ToInt16(EnableCompressibilityCalculation.Value) == (int)EnableType.Disable)
                {
                    this._DeviceWidget.HideItem("DEN_Compressibility");
                    this._DeviceWidget.ShowItem("UserDefinedCompressibility");
                    this._DeviceWidget.EnableItem("DEN_BaseCompressibility");
                    this._DeviceWidget.DisableItem("DEN_GasCompressibilityCalcType");
                }
                else
                {
                    this._DeviceWidget.ShowItem("DEN_Compressibility");
                    this._DeviceWidget.HideItem("UserDefinedCompressibility");
                    this._DeviceWidget.DisableItem("DEN_BaseCompressibility");
                    this._DeviceWidget.EnableItem("DEN_GasCompressibilityCalcType");
                }
            }
        }
        /// <summary>
        /// notified by the device when the item value has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Applies the same H2 group rule as AfterReadItems, evaluated again on every
            // device-side change.
            DataItem dataItem = this._DeviceWidget.GetItem("DEN_GasCompressibilityCalcType");
            if (Convert.ToInt16(dataItem.Value) == (int)CompressibilityType.GERG88 && !this.Device.IsFeatureEnabled("IsOrionSpecificGravity"))
            {
                this._DeviceWidget.ShowGroup("PercentH2SourceGroup");
            }
            else
            {
                this._DeviceWidget.HideGroup("PercentH2SourceGroup");
            }

            // A change to SGMDeviceSelect replaces the calculation-type choices with the list for
            // the newly selected device type.
            if (eventArgs.Item.Name == "SGMDeviceSelect")
            {
                EnumDataItem dataItem1 = dataItem as EnumDataItem;
                CompressibilityEnumItems(dataItem1);
            }

            // Reapplies the enable/disable layout so that a device-side change to the setting is
            // shown as well.
            DataItem EnableCompressibilityCalculation = this._DeviceWidget.GetItem("EnableCompressibilityCalculation");
            if (EnableCompressibilityCalculation != null && EnableCompressibilityCalculation.Value != null)
            {

                if (Convert.ToInt16(EnableCompressibilityCalculation.Value) == (int)EnableType.Disable)
                {
                    this._DeviceWidget.HideItem("DEN_Compressibility");
                    this._DeviceWidget.ShowItem("UserDefinedCompressibility");
                    this._DeviceWidget.EnableItem("DEN_BaseCompressibility");
                    this._DeviceWidget.DisableItem("DEN_GasCompressibilityCalcType");
                }
                else
                {
                    this._DeviceWidget.ShowItem("DEN_Compressibility");
                    this._DeviceWidget.HideItem("UserDefinedCompressibility");
                    this._DeviceWidget.DisableItem("DEN_BaseCompressibility");
                    this._DeviceWidget.EnableItem("DEN_GasCompressibilityCalcType");
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Attaches to the given item the list of compressibility types that fits the current
        /// device mode and device selection.
        /// </summary>
        private void CompressibilityEnumItems(EnumDataItem item)
        {
            // SGMDeviceSelect is read from the device before the mode check, although simulation
            // and offline mode do not use it.
            int deviceValue = this.Device.ReadValue<Int32>("SGMDeviceSelect");

            // Simulation or offline mode attaches the full DEN_GasCompressibilityTypeEnumeration,
            // whatever device is selected.
            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
            {
                EnumerationDefinition enumItems = ((ProLink.Core.Device)this.Device).NDDADeviceConfiguration.GetEnumeration("DEN_GasCompressibilityTypeEnumeration");
                item.AttachEnumeration(enumItems);
            }
            else
            {
                // Example: a device value of 4 falls through with 1 and attaches the SG list, and
                // 2 attaches the RD list. A value of 3, or any other value, leaves the item's
                // current list unchanged.
                switch (deviceValue)
                {
                    case 1:
                    case 4:
                        EnumerationDefinition specificGDevice = ((ProLink.Core.Device)this.Device).NDDADeviceConfiguration.GetEnumeration("DEN_GasCompressibility_SGEnumeration");
                        item.AttachEnumeration(specificGDevice);
                        break;
                    case 2:
                        EnumerationDefinition relativeDDevice = ((ProLink.Core.Device)this.Device).NDDADeviceConfiguration.GetEnumeration("DEN_GasCompressibility_RDEnumeration");
                        item.AttachEnumeration(relativeDDevice);
                        break;
                    case 3:
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion
    }
}
