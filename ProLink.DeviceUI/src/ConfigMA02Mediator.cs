/*
 * Keeps the unit choice of the secondary mA output matched to the variable selected in
 * SecondaryVariableCodeHART. A user change to that variable, or a successful write of it, runs
 * UpdateUnitEnumeration. That method maps the variable through PVEnumeration to a data item
 * definition and takes the unit item named there. It then attaches that unit's enumeration to
 * MAVariableCodeUnit and loads the present unit from the device. The unit item's name is held in
 * _UnitItem, and later unit changes by the user are written to it directly.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ConfigMA02Mediator : WidgetMediatorBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// This is set only when a selected variable has a unit element and is never cleared, so it
        /// names the last such unit item. Until it is set, unit edits are not written.
        /// </summary>
        private string _UnitItem = string.Empty;

        public ConfigMA02Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        private void UpdateUnitEnumeration()
        {
            try
            {
                // If the variable item is missing, the null access throws and the catch below only
                // logs the message.
                var __svVariable = _DeviceWidget.GetItem("SecondaryVariableCodeHART") as EnumDataItem;

                var __selectedEnumItem = Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration").GetItemMatchingValue(__svVariable.Value);
                if (__selectedEnumItem == null)
                {
                    log.Info("Enumeration items not found");
                    return;
                }

                DataItemDefinition __dataItemDefinition = this.Device.GetDataItemDefinition(__selectedEnumItem.Name);

                if (__dataItemDefinition == null)
                {
                    log.Info("dataitemdefinition not found");
                    return;
                }

                if (__dataItemDefinition.UnitElement != null)
                {
                    DataItemDefinition __unitDataitemDefn = this.Device.GetDataItemDefinition(__dataItemDefinition.UnitElement.Value);
                    // The unit name is stored before the unit's own definition is checked, so
                    // writes go to this item even when it has no enumeration.
                    _UnitItem = __dataItemDefinition.UnitElement.Value;
                    if (__unitDataitemDefn.EnumElement != null)
                    {
                        EnumDataItem __unitItem = _DeviceWidget.GetItem("MAVariableCodeUnit") as EnumDataItem;
                        if (__unitItem != null)
                        {
                            __unitItem.AttachEnumeration(Device.NDDADeviceConfiguration.GetEnumeration(__unitDataitemDefn.EnumElement.Value));
                            object __value = null;
                            // The item receives the device value only when the read status is good
                            // and the value is not null.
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
            if (eventArgs.Item.Name == "SecondaryVariableCodeHART")
            {
                _DeviceWidget.EnableOrDisableIfValueNotMatchOne<int>(eventArgs.Item.Name, new[] {
                    55,
                    53
                }, new[] { "FlowCutoffForSecondaryMaOutput" });

                _DeviceWidget.DisableIfValueEqualsTo<int>(eventArgs.Item.Name, 47, new[] {
                    "MAVariableCodeUnit",
                    "FlowCutoffForSecondaryMaOutput" });

                _DeviceWidget.EnableIfValueNotEqualsTo<int>(eventArgs.Item.Name, 47, new[] { "MAVariableCodeUnit" });

                UpdateUnitEnumeration();
            }

            // Writes the new unit straight to the stored device item, then still passes the event
            // to the base class.
            if (eventArgs.Item.Name == "MAVariableCodeUnit")
            {
                if (string.IsNullOrEmpty(this._UnitItem)) return;
                this.Device.Write(this._UnitItem, eventArgs.Item.Value);
            }

            base.UserValueChanged(sender, eventArgs);
        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            if (eventArgs.ItemResultCollection.Contains("SecondaryVariableCodeHART") &&
                StatusCode.IsGood(eventArgs.ItemResultCollection["SecondaryVariableCodeHART"].StatusCode))
            {
                UpdateUnitEnumeration();
            }

            base.AfterWriteItems(source, eventArgs);
        }
    }
}
