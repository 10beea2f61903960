/*
 * Keeps the unit choice of the primary mA output in line with the process variable assigned to it.
 * When the user picks a variable, or a write of that variable succeeds, UpdateUnitEnumeration
 * looks the variable up through PVEnumeration and finds the unit item named by its definition. It
 * then attaches that unit's enumeration to the MAVariableCodeUnit item and loads the current unit
 * from the device. The unit item's name is kept in _UnitItem, so a later unit change by the user
 * is written straight to that device item.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ConfigMA01Mediator : WidgetMediatorBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// This stays empty until UpdateUnitEnumeration finds a variable with a unit. While it is
        /// empty, unit changes are not written to the device.
        /// </summary>
        private string _UnitItem = string.Empty;

        public ConfigMA01Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        private void UpdateUnitEnumeration()
        {
            // Any exception in the lookup chain is logged by its message and swallowed, leaving
            // the unit item as it was.
            try
            {
                EnumDataItem __pvVariable = _DeviceWidget.GetItem("PrimaryMAOVariableCode") as EnumDataItem;

                EnumItemDefinition __selectedEnumItem = Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration").GetItemMatchingValue(__pvVariable.Value);
                if (__selectedEnumItem == null)
                {
                    log.Info("EnumItem defination not found");
                    return;
                }

                DataItemDefinition __dataItemDefinition = this.Device.GetDataItemDefinition(__selectedEnumItem.Name);
                if (__dataItemDefinition == null)
                {
                    log.Info("dataitemdefinition not found");
                    return;
                }

                // A variable without a unit element leaves _UnitItem and the unit list as the last
                // variable that had one set them.
                if (__dataItemDefinition.UnitElement != null)
                {
                    _UnitItem = __dataItemDefinition.UnitElement.Value;

                    DataItemDefinition __unitDataitemDefn = this.Device.GetDataItemDefinition(__dataItemDefinition.UnitElement.Value);

                    if (__unitDataitemDefn.EnumElement != null)
                    {
                        EnumDataItem __unitItem = _DeviceWidget.GetItem("MAVariableCodeUnit") as EnumDataItem;
                        if (__unitItem != null)
                        {
                            __unitItem.AttachEnumeration(Device.NDDADeviceConfiguration.GetEnumeration(__unitDataitemDefn.EnumElement.Value));
                            object __value = null;
                            // The current unit is copied into the item only on a good read status
                            // and a non-null value.
                            if (StatusCode.IsGood(this.Device.Read(__dataItemDefinition.UnitElement.Value, out __value)))
                            {
                                if (__value != null)
                                {
                                    __unitItem.SetUserValue(__value);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception __exp)
            {

                log.Error(__exp.Message);
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                _DeviceWidget.EnableOrDisableIfValueNotMatchOne<int>(eventArgs.Item.Name, new[] {
                    55,
                    53
                }, new[] { "FlowCutoffForPrimaryMaOutput" });

                // These run after the 55/53 rule, so when the value is 47 their setting of the
                // cutoff item is the last one applied.
                _DeviceWidget.DisableIfValueEqualsTo<int>(eventArgs.Item.Name, 47, new[] {
                    "MAVariableCodeUnit",
                    "FlowCutoffForPrimaryMaOutput" });

                _DeviceWidget.EnableIfValueNotEqualsTo<int>(eventArgs.Item.Name, 47, new[] { "MAVariableCodeUnit" });

                UpdateUnitEnumeration();
            }

            if (eventArgs.Item.Name == "MAVariableCodeUnit")
            {
                if (string.IsNullOrEmpty(this._UnitItem)) return;
                this.Device.Write(this._UnitItem, eventArgs.Item.Value);
            }
            base.UserValueChanged(sender, eventArgs);
        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            if (eventArgs.ItemResultCollection.Contains("PrimaryMAOVariableCode") &&
                StatusCode.IsGood(eventArgs.ItemResultCollection["PrimaryMAOVariableCode"].StatusCode))
            {
                UpdateUnitEnumeration();
            }

            base.AfterWriteItems(source, eventArgs);
        }
    }
}
