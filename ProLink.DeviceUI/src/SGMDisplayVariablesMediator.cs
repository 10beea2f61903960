/*
 * Sets up the display-variable widget. After items are read, the "None" choice is removed from
 * DisplayProcessVariable1. For relative-density devices at software revision 17 or later, the
 * CMConcentrationDecimals control is also relabelled from the GasPurityConcentration resource.
 * After subscribing, DisplayProcessVariable1's label and enabled state are set from the device's
 * EnableUserSelectDisplayVariable_1 value; without the ECoreSupported feature, they are then
 * forced to the mA1 label and disabled.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class SGMDisplayVariablesMediator:WidgetMediatorBase
    {
        #region Construction

        public SGMDisplayVariablesMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            var item = _DeviceWidget.GetItem("DisplayProcessVariable1") as EnumDataItem;
            // If the item is not found or is not an EnumDataItem, the relabelling below is skipped
            // as well.
            if (item == null)
            {
                return;
            }
            item.RemoveEnumItem("None");
   
            if (Device.IsFeatureEnabled("IsOrionRelativeDensity") && ((Device)Device).Identity.SoftwareRevision >= 17)
            {
                var vcf = _DeviceWidget.GetItem("CMConcentrationDecimals");
                if (vcf != null && vcf.Value != null)
                {
                    var vcfControl = _DeviceWidget.GetControl("CMConcentrationDecimals");
                        
                    if (vcfControl != null)
                    {
                          ((vcfControl as TextControl)).SetLabelText(_DeviceWidget.ResourceProvider.GetString("GasPurityConcentration"));
                    }
                }
               
            }
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableDisableDisplayVariable1();
        }
        private void EnableDisableDisplayVariable1()
        {
            var enableUserSelectDispVar = false;
            if (_DeviceWidget.GetItem("DisplayProcessVariable1") != null)
            {
                if (Device.GetDataItemDefinition("EnableUserSelectDisplayVariable_1") != null)
                {
                    object enableUserSelectDispVariableObject;

                    // The device is read only when it defines the item; a null result leaves the
                    // label and enabled state unchanged at this step.
                    Device.Read("EnableUserSelectDisplayVariable_1", out enableUserSelectDispVariableObject);

                    if (enableUserSelectDispVariableObject != null)
                    {
                        // The read value must be a boxed bool; any other type makes this unboxing
                        // cast throw InvalidCastException.
                        enableUserSelectDispVar = (bool)enableUserSelectDispVariableObject;

                        // True gives the DisplayProcessVariable1 caption and an enabled item, and
                        // false gives the mA1 caption and a disabled item; both apply only if the
                        // control is a SelectControl.
                        var labelCaption = enableUserSelectDispVar ? StringProvider.GetString("DisplayProcessVariable1") : StringProvider.GetString("mA1");
                        var device=_DeviceWidget.GetControl("DisplayProcessVariable1");

                        if (device is SelectControl)
                        {
                            (device as SelectControl).SetLabelText(labelCaption);
                            if (enableUserSelectDispVar)
                            {
                                _DeviceWidget.EnableItem("DisplayProcessVariable1");
                            }
                            else
                            {
                                _DeviceWidget.DisableItem("DisplayProcessVariable1");
                            }
                        }
                    }
                }
                // Runs after the block above and overrides it. Without ECoreSupported, the label
                // becomes the literal "mA1" rather than a StringProvider lookup, and the item is
                // disabled whatever EnableUserSelectDisplayVariable_1 holds. Example: that value
                // being true on such a device still ends with mA1 and a disabled item.
                if (!Device.IsFeatureEnabled("ECoreSupported"))
                {
                    var dev = _DeviceWidget.GetControl("DisplayProcessVariable1");
                    if (dev is SelectControl)
                    {
                        (dev as SelectControl).SetLabelText("mA1");
                        _DeviceWidget.DisableItem("DisplayProcessVariable1");
                    }
                }
            }
        }
    }
}
