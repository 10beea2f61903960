/*
 * Applies pending Orion PM configuration choices taken from the widget's hot items. When
 * DefaultRefTemp is hot with value 60 or 15, Execute writes a matching temperature unit code
 * directly to the device and stages that value as APIReferenceTemp on the widget. It then clears
 * the DefaultRefTemp hot flag. When UsedDefinedAPIUnits is hot, its value is written to
 * TemperatureUnitCode.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
namespace ProLink.DeviceUI
{
    public class OrionPMConfigurationOperation : OperationBase, IOperation
    {
        public OrionPMConfigurationOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var hots = _DeviceWidget.GetHotItems(); 
            if (hots.Count >= 1 && hots.Contains("DefaultRefTemp") == true)
            {
                DataItem tempChange = _DeviceWidget.GetItem("DefaultRefTemp");
                if (tempChange.Value != null)
                {
                    // The value 60 pairs with unit code 0x21 and 15 pairs with 0x20; any other
                    // value writes nothing, but DefaultRefTemp is still cleared below.
                    if (Convert.ToDouble(tempChange.Value) == 60)
                    {

                        var itemValue = new ItemValue("TemperatureUnitCode", 0x21);
                        ItemResult result = null;
                        DiagnosticInfo diag = null;
                        this.Device.Write(new OperationContext(IOPriority.EventF), itemValue, out result, out diag);

                        _DeviceWidget.SetValue("APIReferenceTemp", 60d);
                        _DeviceWidget.SetHotItem("APIReferenceTemp");
                    }

                    else if (Convert.ToDouble(tempChange.Value) == 15)
                    {
                        var itemValue = new ItemValue("TemperatureUnitCode", 0x20);
                        ItemResult result = null;
                        DiagnosticInfo diag = null;
                        this.Device.Write(new OperationContext(IOPriority.EventF), itemValue, out result, out diag);

                        _DeviceWidget.SetValue("APIReferenceTemp", 15d);
                        _DeviceWidget.SetHotItem("APIReferenceTemp");
                    }
                }
                _DeviceWidget.ClearHotItem("DefaultRefTemp");
            }
            if (hots.Contains("UsedDefinedAPIUnits") == true)
            {
                var item = _DeviceWidget.GetItem("UsedDefinedAPIUnits");
                Device.Write("TemperatureUnitCode", Convert.ToInt16(item.Value));
            }

            return true;
        }
    }
}
