/*
 * Keeps the unit shown beside each of four contract totals in step with the totalizer or inventory
 * that the total is mapped to. AttachAPMTotalsUnits reads the four ContractTotal codes from the
 * device. For each code, it copies the value of the matching InventoryUnitNCode or
 * TotalizerUnitNCode widget item into ContractTotalNUnits. The mediator reruns that mapping when
 * subscriptions are initialized, after items are read, after subscribing, and when any of a fixed
 * set of device values changes, so the unit items follow both the code choices and later reads.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class APMTotalsMediator : WidgetMediatorBase
    {
        public APMTotalsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) 
            : base (name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// The mapping runs after the base setup, so the units are filled in as soon as
        /// subscriptions are initialized.
        /// </summary>
        public override void InitializeSubscription() 
        {
            base.InitializeSubscription();
            AttachAPMTotalsUnits();
        }
        /// <summary>
        /// After each read of items, the mapping runs again, so the unit items reflect the
        /// InventoryUnit and TotalizerUnit values just read.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            AttachAPMTotalsUnits();
        }
        /// <summary>
        /// Every change goes to the base handler, but the mapping reruns only for the names listed
        /// below; any other item change leaves the units untouched.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // The watched names are the four ContractTotal selectors, ConfigInventry1 to
            // ConfigInventry7, the standard or special mass and volume flow rate unit codes, and
            // OutputType. Names must match exactly, spelling included, or the change does not
            // trigger a remap.
            if (eventArgs.Item.Name == "ContractTotal1" ||
                eventArgs.Item.Name == "ContractTotal2" ||
                eventArgs.Item.Name == "ContractTotal3" ||
                eventArgs.Item.Name == "ContractTotal4" ||
                eventArgs.Item.Name == "ConfigInventry1" ||
                eventArgs.Item.Name == "ConfigInventry2" ||
                eventArgs.Item.Name == "ConfigInventry3" ||
                eventArgs.Item.Name == "ConfigInventry4" ||
                eventArgs.Item.Name == "ConfigInventry5" ||
                eventArgs.Item.Name == "ConfigInventry6" ||
                eventArgs.Item.Name == "ConfigInventry7" ||
                eventArgs.Item.Name == "StdOrSpclMassFlowRateUnitCode" ||
                eventArgs.Item.Name == "StdOrSpclVolumeFlowRateUnitCode" ||
                eventArgs.Item.Name == "OutputType")
            {
                AttachAPMTotalsUnits();
            }
        }
        /// <summary>
        /// The mapping also reruns after subscribing, so the units are set whichever start-up path
        /// runs last.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe (sender, eventArgs);
            AttachAPMTotalsUnits();
        }
        /// <summary>
        /// This method is public, so other code can trigger a remap directly. The four switches
        /// share one code table and differ only in which ContractTotal code they read and which
        /// ContractTotalNUnits item they write; a change to the table must be made in all four. A
        /// code outside the table leaves that units item as it was.
        /// </summary>
        public void AttachAPMTotalsUnits()
        {
            // The selectors are read as ushort from the device, while the unit codes come from the
            // widget's own items; both must be readable when this runs.
            var ContractTotal1 = Device.ReadValue<ushort>("ContractTotal1");
            var ContractTotal2 = Device.ReadValue<ushort>("ContractTotal2");           
            var ContractTotal3 = Device.ReadValue<ushort>("ContractTotal3");           
            var ContractTotal4 = Device.ReadValue<ushort>("ContractTotal4");
            // All fourteen unit items are fetched up front, even if no switch uses them. Only the
            // item picked by a matched case is dereferenced, so that item must exist on the
            // widget, or reading its Value throws.
            var InventoryUnit1Code = _DeviceWidget.GetItem("InventoryUnit1Code");
            var InventoryUnit2Code = _DeviceWidget.GetItem("InventoryUnit2Code");
            var InventoryUnit3Code = _DeviceWidget.GetItem("InventoryUnit3Code");
            var InventoryUnit4Code = _DeviceWidget.GetItem("InventoryUnit4Code");
            var InventoryUnit5Code = _DeviceWidget.GetItem("InventoryUnit5Code");
            var InventoryUnit6Code = _DeviceWidget.GetItem("InventoryUnit6Code");
            var InventoryUnit7Code = _DeviceWidget.GetItem("InventoryUnit7Code");
            var TotalizerUnit1Code = _DeviceWidget.GetItem("TotalizerUnit1Code");
            var TotalizerUnit2Code = _DeviceWidget.GetItem("TotalizerUnit2Code");
            var TotalizerUnit3Code = _DeviceWidget.GetItem("TotalizerUnit3Code");
            var TotalizerUnit4Code = _DeviceWidget.GetItem("TotalizerUnit4Code");
            var TotalizerUnit5Code = _DeviceWidget.GetItem("TotalizerUnit5Code");
            var TotalizerUnit6Code = _DeviceWidget.GetItem("TotalizerUnit6Code");
            var TotalizerUnit7Code = _DeviceWidget.GetItem("TotalizerUnit7Code");
            // Code table: 4, 7, 18, 64, 25, 28 and 31 select inventory units 1 to 7, in that
            // order; 2, 6, 17, 63, 24, 27 and 30 select totalizer units 1 to 7. Example:
            // ContractTotal1 = 18 copies InventoryUnit3Code.Value into ContractTotal1Units.
            switch (ContractTotal1)
            {
                // The inventory cases come first; their order within the switch has no effect,
                // because each code appears only once.
                case 4:
                    _DeviceWidget.SetValue("ContractTotal1Units", InventoryUnit1Code.Value);
                    break;
                case 7:
                    _DeviceWidget.SetValue("ContractTotal1Units", InventoryUnit2Code.Value);
                    break;
                case 18:
                    _DeviceWidget.SetValue("ContractTotal1Units", InventoryUnit3Code.Value);
                    break;
                case 64:
                    _DeviceWidget.SetValue("ContractTotal1Units", InventoryUnit4Code.Value);
                    break;
                case 25:
                    _DeviceWidget.SetValue("ContractTotal1Units", InventoryUnit5Code.Value);
                    break;
                case 28:
                    _DeviceWidget.SetValue("ContractTotal1Units", InventoryUnit6Code.Value);
                    break;
                case 31:
                    _DeviceWidget.SetValue("ContractTotal1Units", InventoryUnit7Code.Value);
                    break;
                // The totalizer cases map in the same positional order: the first totalizer code,
                // 2, picks TotalizerUnit1Code, and the last, 30, picks TotalizerUnit7Code.
                case 2:
                    _DeviceWidget.SetValue("ContractTotal1Units", TotalizerUnit1Code.Value);
                    break;
                case 6:
                    _DeviceWidget.SetValue("ContractTotal1Units", TotalizerUnit2Code.Value);
                    break;
                case 17:
                    _DeviceWidget.SetValue("ContractTotal1Units", TotalizerUnit3Code.Value);
                    break;
                case 63:
                    _DeviceWidget.SetValue("ContractTotal1Units", TotalizerUnit4Code.Value);
                    break;
                case 24:
                    _DeviceWidget.SetValue("ContractTotal1Units", TotalizerUnit5Code.Value);
                    break;
                case 27:
                    _DeviceWidget.SetValue("ContractTotal1Units", TotalizerUnit6Code.Value);
                    break;
                case 30:
                    _DeviceWidget.SetValue("ContractTotal1Units", TotalizerUnit7Code.Value);
                    break;
            }
            // The second total uses the same table. Example: ContractTotal2 = 63 copies
            // TotalizerUnit4Code.Value into ContractTotal2Units.
            switch (ContractTotal2)
            {
                case 4:
                    _DeviceWidget.SetValue("ContractTotal2Units", InventoryUnit1Code.Value);
                    break;
                case 7:
                    _DeviceWidget.SetValue("ContractTotal2Units", InventoryUnit2Code.Value);
                    break;
                case 18:
                    _DeviceWidget.SetValue("ContractTotal2Units", InventoryUnit3Code.Value);
                    break;
                case 64:
                    _DeviceWidget.SetValue("ContractTotal2Units", InventoryUnit4Code.Value);
                    break;
                case 25:
                    _DeviceWidget.SetValue("ContractTotal2Units", InventoryUnit5Code.Value);
                    break;
                case 28:
                    _DeviceWidget.SetValue("ContractTotal2Units", InventoryUnit6Code.Value);
                    break;
                case 31:
                    _DeviceWidget.SetValue("ContractTotal2Units", InventoryUnit7Code.Value);
                    break;
                case 2:
                    _DeviceWidget.SetValue("ContractTotal2Units", TotalizerUnit1Code.Value);
                    break;
                case 6:
                    _DeviceWidget.SetValue("ContractTotal2Units", TotalizerUnit2Code.Value);
                    break;
                case 17:
                    _DeviceWidget.SetValue("ContractTotal2Units", TotalizerUnit3Code.Value);
                    break;
                case 63:
                    _DeviceWidget.SetValue("ContractTotal2Units", TotalizerUnit4Code.Value);
                    break;
                case 24:
                    _DeviceWidget.SetValue("ContractTotal2Units", TotalizerUnit5Code.Value);
                    break;
                case 27:
                    _DeviceWidget.SetValue("ContractTotal2Units", TotalizerUnit6Code.Value);
                    break;
                case 30:
                    _DeviceWidget.SetValue("ContractTotal2Units", TotalizerUnit7Code.Value);
                    break;
            }
             // The third total uses the same table; a code of 0, or any other value not listed,
             // matches no case and leaves ContractTotal3Units unchanged.
             switch (ContractTotal3)
            {
                case 4:
                    _DeviceWidget.SetValue("ContractTotal3Units", InventoryUnit1Code.Value);
                    break;
                case 7:
                    _DeviceWidget.SetValue("ContractTotal3Units", InventoryUnit2Code.Value);
                    break;
                case 18:
                    _DeviceWidget.SetValue("ContractTotal3Units", InventoryUnit3Code.Value);
                    break;
                case 64:
                    _DeviceWidget.SetValue("ContractTotal3Units", InventoryUnit4Code.Value);
                    break;
                case 25:
                    _DeviceWidget.SetValue("ContractTotal3Units", InventoryUnit5Code.Value);
                    break;
                case 28:
                    _DeviceWidget.SetValue("ContractTotal3Units", InventoryUnit6Code.Value);
                    break;
                case 31:
                    _DeviceWidget.SetValue("ContractTotal3Units", InventoryUnit7Code.Value);
                    break;
                case 2:
                    _DeviceWidget.SetValue("ContractTotal3Units", TotalizerUnit1Code.Value);
                    break;
                case 6:
                    _DeviceWidget.SetValue("ContractTotal3Units", TotalizerUnit2Code.Value);
                    break;
                case 17:
                    _DeviceWidget.SetValue("ContractTotal3Units", TotalizerUnit3Code.Value);
                    break;
                case 63:
                    _DeviceWidget.SetValue("ContractTotal3Units", TotalizerUnit4Code.Value);
                    break;
                case 24:
                    _DeviceWidget.SetValue("ContractTotal3Units", TotalizerUnit5Code.Value);
                    break;
                case 27:
                    _DeviceWidget.SetValue("ContractTotal3Units", TotalizerUnit6Code.Value);
                    break;
                case 30:
                    _DeviceWidget.SetValue("ContractTotal3Units", TotalizerUnit7Code.Value);
                    break;
            }
             // The fourth total uses the same table. Because each switch reads its own code, two
             // totals that hold the same code both receive the same unit value.
             switch (ContractTotal4)
             {
                 case 4:
                     _DeviceWidget.SetValue("ContractTotal4Units", InventoryUnit1Code.Value);
                     break;
                 case 7:
                     _DeviceWidget.SetValue("ContractTotal4Units", InventoryUnit2Code.Value);
                     break;
                 case 18:
                     _DeviceWidget.SetValue("ContractTotal4Units", InventoryUnit3Code.Value);
                     break;
                 case 64:
                     _DeviceWidget.SetValue("ContractTotal4Units", InventoryUnit4Code.Value);
                     break;
                 case 25:
                     _DeviceWidget.SetValue("ContractTotal4Units", InventoryUnit5Code.Value);
                     break;
                 case 28:
                     _DeviceWidget.SetValue("ContractTotal4Units", InventoryUnit6Code.Value);
                     break;
                 case 31:
                     _DeviceWidget.SetValue("ContractTotal4Units", InventoryUnit7Code.Value);
                     break;
                 case 2:
                     _DeviceWidget.SetValue("ContractTotal4Units", TotalizerUnit1Code.Value);
                     break;
                 case 6:
                     _DeviceWidget.SetValue("ContractTotal4Units", TotalizerUnit2Code.Value);
                     break;
                 case 17:
                     _DeviceWidget.SetValue("ContractTotal4Units", TotalizerUnit3Code.Value);
                     break;
                 case 63:
                     _DeviceWidget.SetValue("ContractTotal4Units", TotalizerUnit4Code.Value);
                     break;
                 case 24:
                     _DeviceWidget.SetValue("ContractTotal4Units", TotalizerUnit5Code.Value);
                     break;
                 case 27:
                     _DeviceWidget.SetValue("ContractTotal4Units", TotalizerUnit6Code.Value);
                     break;
                 case 30:
                     _DeviceWidget.SetValue("ContractTotal4Units", TotalizerUnit7Code.Value);
                     break;
            }
        }
    }
}
