/*
 * Manages a temperature-compensation screen with up to five temperature/density point pairs.
 * DisplayGroups runs on initialization, after reads, after writes and after user edits. It
 * refreshes the unit captions and publishes widget states from mv_liquid and tcomp_number, which
 * select the compensation group and the number of points shown. EnabledDisableGroup links each
 * unit selector to its point entries: while one side has a hot edit, the other side is disabled.
 * When tcomp_number is edited and its text still equals its old value, hot marks on all ten point
 * items are cleared.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class TemperatureCompensatedMediator : WidgetMediatorBase,IWidgetMediator
    {
        public TemperatureCompensatedMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            
        }

        public override  void InitializeSubscription()
        {
            base.InitializeSubscription();
            DisplayGroups();
           
        }

        public override  void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            DisplayGroups();
        }

        public override  void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            DisplayGroups();

        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "tcomp_number")
            {
                // All ten point item names, wrapped in Items only so their hot marks can be
                // cleared in one call.
                var deleteCollection = new[]
                                           {
                                               "TempPoint1",
                                               "DensityPoint1",
                                               "TempPoint2",
                                               "DensityPoint2",
                                               "TempPoint3",
                                               "DensityPoint3",
                                               "TempPoint4",
                                               "DensityPoint4",
                                               "TempPoint5",
                                               "DensityPoint5",
                                              
                                           };
                var itemCollection = new ItemCollection();
                foreach (var col in deleteCollection)
                {
                    var item = new Item(col);
                    itemCollection.Add(item);
                }
                var tcompItem = _DeviceWidget.GetItem("tcomp_number");
                // Point edits are cleared only when the displayed text matches OldValue; a count
                // that really changed keeps them.
                if (tcompItem.Text == tcompItem.OldValue.ToString())
                {
                    _DeviceWidget.ClearHotItems(itemCollection);
                }
            }
            // These run for every user edit, not just tcomp_number.
            EnabledDisableGroup(eventArgs);
            DisplayGroups();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Device-side changes adjust enablement but do not re-run DisplayGroups.
            EnabledDisableGroup(eventArgs);

        }
        private void DisplayGroups()
        {
            var mVLiquid = _DeviceWidget.GetItem("mv_liquid");
            // With no liquid mode value yet, nothing is published and the unit captions are not
            // refreshed.
            if ((mVLiquid.Value == null))
            {
                return;
            }

            SetUnitLabel();
            // 0 publishes CompensationUser plus a tcompNumberN state; 1 publishes
            // CompensationProc; any other value publishes nothing beyond the caption update.
            switch (Convert.ToInt16(mVLiquid.Value))
            {
                case 0:
                    var tcompNumber = _DeviceWidget.GetItem("tcomp_number");
                    _DeviceWidget.PublishState("CompensationUser");
                    // Only counts 2 to 5 publish a count state; Convert.ToByte turns a null value
                    // into 0, which matches no case.
                    switch (Convert.ToByte(tcompNumber.Value))
                    {
                        case 2:
                            _DeviceWidget.PublishState("tcompNumber2");
                            break;
                        case 3:
                            _DeviceWidget.PublishState("tcompNumber3");
                            break;
                        case 4:
                            _DeviceWidget.PublishState("tcompNumber4");
                            break;
                        case 5:
                            _DeviceWidget.PublishState("tcompNumber5");
                            break;
                    }
                    break;
                case 1:
                    _DeviceWidget.PublishState("CompensationProc");
                    break;
            }
        }
        /// <summary>
        /// Writes captions for the temperature points (label TempPoint) and the density points
        /// (label Density), each from its unit item's text.
        /// </summary>
        public void SetUnitLabel()
        {
            SetheUniToStaticText("tcomp_liquid_temperature_units", "TemperaturePointUniLabel", "TempPoint");
            SetheUniToStaticText("tcomp_liquid_measProcDensityUnits", "DensityPointUnitLabel", "Density");
        }

        /// <summary>
        /// Common method to Append Unit and static text and display
        /// </summary>
        /// <param name="Units">Temp Or Density</param>
        /// <param name="Label">Label</param>
        /// <param name="StaticTxtBlock">Static text Block</param>
        private void SetheUniToStaticText(string Units, string Label, string StaticTxtBlock)
        {
            // Returns early, leaving the caption as it was, if the unit item or its text is
            // missing or the control is not a static text block.
            var label = string.Empty;
            var unitItem =
                    _DeviceWidget.GetItem(Units);
            if (unitItem == null || unitItem.Text == null)
            {
                return;
            }
            // The resource string is used as a format string, with the unit text as its only
            // argument.
            label = string.Format(_DeviceWidget.Context.ResourceProvider.GetString(Label), unitItem.Text);

            var controll = _DeviceWidget.GetControl(StaticTxtBlock) as ProLinkStaticTextBlock;
            if (controll == null)
            {
                return;
            }
            controll.SetLabelText(label);
        }

        /// <summary>
        /// A hot unit item disables its five points, and a hot point disables its unit item. A
        /// non-hot unit item re-enables its points, and any non-hot item re-enables both unit
        /// items.
        /// </summary>
        public void EnabledDisableGroup(DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "tcomp_liquid_temperature_units":
                        _DeviceWidget.DisableItems(new[] { "TempPoint1", "TempPoint2", "TempPoint3", "TempPoint4", "TempPoint5" });
                        break;
                    case "tcomp_liquid_measProcDensityUnits":
                        _DeviceWidget.DisableItems(new[] { "DensityPoint1", "DensityPoint2", "DensityPoint3", "DensityPoint4", "DensityPoint5" });
                        break;
                }
                // Substring match covers TempPoint1 to TempPoint5; the case-sensitive test never
                // matches the unit item names, so a unit item cannot disable itself.
                if (eventArgs.Item.Name.Contains("TempPoint"))
                {
                    _DeviceWidget.DisableItem("tcomp_liquid_temperature_units");
                }
                if (eventArgs.Item.Name.Contains("DensityPoint"))
                {
                    _DeviceWidget.DisableItem("tcomp_liquid_measProcDensityUnits");
                }
            }
            else if (!eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "tcomp_liquid_temperature_units":
                        _DeviceWidget.EnableItems(new[] { "TempPoint1", "TempPoint2", "TempPoint3", "TempPoint4", "TempPoint5" });
                        break;
                    case "tcomp_liquid_measProcDensityUnits":
                        _DeviceWidget.EnableItems(new[] { "DensityPoint1", "DensityPoint2", "DensityPoint3", "DensityPoint4", "DensityPoint5" });
                        break;

                }
                // Both unit items are enabled whenever a non-hot item arrives, whichever item it
                // is.
                _DeviceWidget.EnableItem("tcomp_liquid_temperature_units");
                _DeviceWidget.EnableItem("tcomp_liquid_measProcDensityUnits");
            }

        }


    }
}
