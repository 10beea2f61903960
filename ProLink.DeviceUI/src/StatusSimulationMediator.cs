/*
 * Keeps the StatusBits group enabled only while Description_Str16 reads exactly "SOFTWARE FIXEDTV"
 * and EnableFixedStatusMode converts to true. The check runs again after each read and each device
 * value change. After each read it also relabels two meter-verification simulation selectors with
 * resource strings when the device supports online meter verification. Any exception raised during
 * that relabelling is logged instead of being passed on.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using NLog;

namespace ProLink.DeviceUI
{
    class StatusSimulationMediator : WidgetMediatorBase
    {
        readonly string gpStatusBits = "StatusBits";
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public StatusSimulationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :base(name, dataConfiguration,widgetDefinition) { }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDiableGroup();
            try
            {
                var item = _DeviceWidget.GetControl("MeterVerificationAtLastValueSimulation");
                if (item != null)
                {
                    var item1 = (item as SelectControl);
                    if (_DeviceWidget.Device.IsOnlineMVSupport)
                    {
                        // The label is built as the alarm-code resource, then " : ", then the
                        // alarm-description resource.
                        item1.SetLabelText(_DeviceWidget.ResourceProvider.GetString("A131") + " : " + _DeviceWidget.ResourceProvider.GetString("A131_MeterVerificationInfoAlarm_Active"));
                    }
                }
                item = _DeviceWidget.GetControl("MeterVerificationInFaultSimulation");
                if (item != null)
                {
                    var item1 = (item as SelectControl);
                    if (_DeviceWidget.Device.IsOnlineMVSupport)
                    {
                        item1.SetLabelText(_DeviceWidget.ResourceProvider.GetString("A032") + " : " + _DeviceWidget.ResourceProvider.GetString("A032_MeterVerificationFaultAlarm"));
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure during relabelling is only logged, so the read cycle carries on.
                log.Error("StatusSimulationMediator.cs :: StatusSimulationMediator : AfterReadItems() - " + ex.Message);
            }

        }
               
        private void EnableDiableGroup()
        {
            //For updating  and enabling 
            const string DescriptionMV = "Description_Str16";
            const string Status = "EnableFixedStatusMode";
            // Any other description, or a null one, disables the group whatever the fixed-status
            // flag holds.
            if (_DeviceWidget.GetItem(DescriptionMV).Value != null && Convert.ToString(_DeviceWidget.GetItem(DescriptionMV).Value) == "SOFTWARE FIXEDTV")
            {
                // Convert.ToBoolean takes a bool, a number (nonzero means true) or the text "True"
                // or "False", and a null value gives false.
                if (Convert.ToBoolean(_DeviceWidget.GetItem(Status).Value))
                {
                    _DeviceWidget.EnableGroup(gpStatusBits);
                }
                else
                {
                    _DeviceWidget.DisableGroup(gpStatusBits);
                }
            }
            else
            {
                _DeviceWidget.DisableGroup(gpStatusBits);
            }
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDiableGroup();

        }
       
    }
}
