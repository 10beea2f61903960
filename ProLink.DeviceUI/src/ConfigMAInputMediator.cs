/*
 * Keeps the mA input unit selector matched to the chosen mA input source. A user edit of the
 * source, or a write of it that reports good status, runs UpdateUnitEnumeration. That method maps
 * the source value through the PV enumeration to a data item definition and records the
 * definition's unit item name in _UnitItem. It then attaches the matching unit enumeration to the
 * unit selector and presets the selector from the device. Later user edits of the unit selector
 * are written straight to the device item named in _UnitItem, so the source must be resolved
 * before unit edits reach the device.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// configuration Mediator for MAInput
    /// </summary>
    public class ConfigMAInputMediator : WidgetMediatorBase, IWidgetMediator
    {
        #region --Members--
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Name of the device item that holds the unit for the current input source. It stays empty
        /// until a lookup reaches a unit element, and a later lookup that returns early keeps the
        /// previous name.
        /// </summary>
        private string _UnitItem = string.Empty;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="name">form name</param>
        /// <param name="dataConfiguration">widget configuration</param>
        /// <param name="widgetDefinition">Widget definition</param>
        public ConfigMAInputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        private void UpdateUnitEnumeration()
        {
            try
            {
                var inputSource = _DeviceWidget.GetItem("MilliampInputSource") as EnumDataItem;
                // The source value is the key into the PV enumeration, and the matching entry's
                // name is then looked up as a data item name.
                EnumItemDefinition itemDefinition = Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration").GetItemMatchingValue(inputSource.Value);
                if (itemDefinition == null)
                {
                    log.Info("EnumItem defination not found");
                    return;
                }
                DataItemDefinition mAInputSource = Device.GetDataItemDefinition(itemDefinition.Name);
                if (mAInputSource == null)
                {
                    log.Info("dataitemdefinition not found");
                    return;
                }

                if (mAInputSource.UnitElement != null)
                {
                    _UnitItem = mAInputSource.UnitElement.Value;
                    var mAInputSourceUnit = Device.GetDataItemDefinition(mAInputSource.UnitElement.Value);
                    if (mAInputSourceUnit.EnumElement != null)
                    {
                        var item = _DeviceWidget.GetItem("MilliampInputSourceUnit") as EnumDataItem;
                        if (item != null)
                        {
                            item.AttachEnumeration(Device.NDDADeviceConfiguration.GetEnumeration(mAInputSourceUnit.EnumElement.Value));
                            object value = null;
                            // The selector is preset only when the read reports good status and
                            // returns a value; otherwise the new enumeration is attached but the
                            // current value is left as it was.
                            if (StatusCode.IsGood(Device.Read(mAInputSource.UnitElement.Value, out value)) && value != null)
                            {
                                item.SetUserValue(value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged by its message only and swallowed, so a failed lookup
                // never reaches the caller.
                log.Error(ex.Message);
            }
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item.Name == "MilliampInputSource")
            {
                UpdateUnitEnumeration();
            }
            if (eventArgs.Item.Name == "MilliampInputSourceUnit")
            {
                // With no resolved unit item there is nothing to write to, so the edit is dropped
                // and base handling is skipped as well.
                if (string.IsNullOrEmpty(_UnitItem))
                {
                    return;
                }
                Device.Write(_UnitItem, eventArgs.Item.Value);
            }
            base.UserValueChanged(sender, eventArgs);
        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            // Only a successful write of the source re-runs the lookup, so a rejected write leaves
            // the unit list unchanged.
            if (eventArgs.ItemResultCollection.Contains("MilliampInputSource") &&
                StatusCode.IsGood(eventArgs.ItemResultCollection["MilliampInputSource"].StatusCode))
            {
                UpdateUnitEnumeration();
            }
            base.AfterWriteItems(source, eventArgs);
        }
        #endregion
    }
}
