/*
 * Mediates a device setup widget in three ways. It keeps PipeId and PipeIdUnits from being edited
 * together while one of them holds an unsent user edit. It scales flow_tube_size by 100 into a
 * short just before a write. On devices without the IsHart feature, it recomputes
 * ActualCompensationMode from the device's DesiredCompensation, ProcessFluidmv and PressureMode
 * values after a subscription or any device value change. Each override runs its base-class hook
 * first.
 */
using System;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using Unity;
using ProLink.DataEntityLibrary;
namespace Pelvato.Device
{
    class DeviceSetUpConfigurationMediator : WidgetMediatorBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();


        public DeviceSetUpConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Both pipe entries are re-enabled after every read, undoing any lock left by
            // UserValueChanged while one of them was hot.
            this._DeviceWidget.EnableItems("PipeIdUnits", "PipeId");
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // HART devices skip this step; only other devices get ActualCompensationMode derived
            // here.
            if (!Device.IsFeatureEnabled("IsHart"))
            {
                SetValueToRead();
            }
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            // The conversion runs only when flow_tube_size is part of this write. The source is
            // the widget item's value, not the collection entry's, and the result replaces the
            // entry in place. If GetConvertedValue throws, the exception propagates out of
            // BeforeWriteItems.
            if (eventArgs.ItemValueCollection.Contains("flow_tube_size"))
            {
                eventArgs.ItemValueCollection["flow_tube_size"].Value = GetConvertedValue("flow_tube_size");
            }
        }
        /// <summary>
        /// Returns the item value times 100 truncated to short, e.g. 3.999 gives 399. On a parse
        /// error or a missing item it logs and rethrows, so no 0 is written; a product beyond
        /// short range is not caught.
        /// </summary>
        public short GetConvertedValue(String ItemName)
        {
            short convertedValuetoShort = 0;
            try
            {
                //Here convert the value retrieved from the widget to Short. then sent the value to Device Write
                convertedValuetoShort = (short)(long)(Convert.ToDecimal(_DeviceWidget.GetItem(ItemName).Value) * 100m);
            }
            catch (Exception ex)
            {
                log.Error<Exception>(" Error while executing Event notification's Methods", ex);
                throw;
            }
            
            return convertedValuetoShort;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // The changed item is not checked, so every device-side change on a non-HART device
            // re-runs SetValueToRead, which may write ActualCompensationMode again.
            if (!Device.IsFeatureEnabled("IsHart"))
            {
                SetValueToRead();
            }
        }
        
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // While PipeId or PipeIdUnits is hot, the other of the pair is disabled; other item
            // names fall through both switches untouched.
            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "PipeId":
                        this._DeviceWidget.DisableItem("PipeIdUnits");
                        break;
                    case "PipeIdUnits":
                        this._DeviceWidget.DisableItem("PipeId");
                        break;
                }
            }
            
            // Once the item is no longer hot, its partner is enabled again.
            if (!eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "PipeId":
                        this._DeviceWidget.EnableItem("PipeIdUnits");
                        break;
                    case "PipeIdUnits":
                        this._DeviceWidget.EnableItem("PipeId");
                        break;
                }
            }
        }

        /// <summary>
        /// Derives ActualCompensationMode from DesiredCompensation (cases 0 to 3), ProcessFluidmv,
        /// PressureMode and the IsWithTemperatureSensor feature, then writes it to the device. Any
        /// combination not matched below writes nothing, e.g. DesiredCompensation 4, or
        /// DesiredCompensation 0 with ProcessFluidmv 3.
        /// </summary>
        public void SetValueToRead()
        {
            // Without a device there is nothing to read or write, so the method returns before the
            // first ReadValue call.
            if (Device is null)
            {
                return;
            }

            int ProcessFluidmv = Device.ReadValue<int>("ProcessFluidmv");
            int DesiredComputationmode = Device.ReadValue<int>("DesiredCompensation");
            int p_mode = Device.ReadValue<int>("PressureMode");
            int extPress = Device.ReadValue<int>("ExternalPressureSource");

            switch (DesiredComputationmode)
            {
                case 0:
                    // Compensation 0 forces mode 0, but only for ProcessFluidmv 0, 1 or 2.
                    if (ProcessFluidmv == 0 || ProcessFluidmv == 1 || ProcessFluidmv == 2)
                    {
                        // Changed to remove dependency for write
                       Device.Write("ActualCompensationMode", (int)0);
                    }
                    break;

                case 1:
                    if (!Device.IsFeatureEnabled("IsWithTemperatureSensor"))
                    {
                        if (ProcessFluidmv == 0 || ProcessFluidmv == 1 || ProcessFluidmv == 2)
                        {
                            Device.Write("ActualCompensationMode", (int)0);
                        }
                    }
                    else
                    {
                        // With a temperature sensor, ProcessFluidmv 1 maps to mode 0 and every
                        // other value to mode 1, e.g. ProcessFluidmv 2 writes 1.
                        int ActualCompmv = ProcessFluidmv == 1 ? 0 : 1;
                        Device.Write("ActualCompensationMode", ActualCompmv);
                    }

                    break;

                case 2:
                    // PressureMode 0 follows the case 0 rule. PressureMode 1 or 2 gives mode 0 for
                    // ProcessFluidmv 0 or 1 and mode 2 otherwise. Any other PressureMode writes
                    // nothing.
                    if (p_mode == 0)
                    {
                        if (ProcessFluidmv == 0 || ProcessFluidmv == 1 || ProcessFluidmv == 2)
                        {
                            Device.Write("ActualCompensationMode", (int)0);
                        }
                    }
                    else if (p_mode == 1 || p_mode == 2)
                    {
                        int ActualCompmvP = ProcessFluidmv == 0 || ProcessFluidmv == 1 ? 0 : 2;
                        Device.Write("ActualCompensationMode", ActualCompmvP); 
                    }

                    break;

                case 3:
                    // Without a temperature sensor, compensation 3 reuses the pressure rules of
                    // case 2.
                    if (!Device.IsFeatureEnabled("IsWithTemperatureSensor"))
                    {
                        if (p_mode == 0)
                        {
                            if (ProcessFluidmv == 0 || ProcessFluidmv == 1 || ProcessFluidmv == 2)
                            {
                                Device.Write("ActualCompensationMode", (int)0);
                            }
                        }
                        else if (p_mode == 1 || p_mode == 2)
                        {
                            int ActualCompmvP = ProcessFluidmv == 0 || ProcessFluidmv == 1 ? 0 : 2;
                            Device.Write("ActualCompensationMode", ActualCompmvP); 
                        }
                    }
                    else if (Device.IsFeatureEnabled("IsWithTemperatureSensor"))
                    {
                        // With a sensor and PressureMode 0, the rule of case 1 with a sensor
                        // applies.
                        if (p_mode == 0)
                        {
                            int ActualCompmvP = ProcessFluidmv == 1 ? 0 : 1;
                            Device.Write("ActualCompensationMode", ActualCompmvP); 
                        }
                        else if (p_mode == 1 || p_mode == 2)
                        {
                            // With a sensor and PressureMode 1 or 2, ProcessFluidmv 0 gives 1, 1
                            // gives 0, and any other value gives 3, e.g. PressureMode 2 with
                            // ProcessFluidmv 2 writes 3.
                            if (ProcessFluidmv == 0)
                            {
                                Device.Write("ActualCompensationMode", (int)1); 
                            }
                            else if (ProcessFluidmv == 1)
                            {
                                Device.Write("ActualCompensationMode", (int)0); 
                            }
                            else
                            {
                                Device.Write("ActualCompensationMode", (int)3); 
                            }
                        }
                    }
                    break;
            }


        }

        /// <summary>
        /// Reads both values from the device, not the widget. Shows the TemperatureSensor group
        /// when TemperatureMode is With_RTD with ActualCompensationMode 1, or whenever
        /// ActualCompensationMode is 3; every other combination hides it.
        /// </summary>
        public void HideShowThermoCoupleGroup()
        {
            int temperature_mode = Device.ReadValue<int>("TemperatureMode");
            int actual_compensation_mode = Device.ReadValue<int>("ActualCompensationMode");

            if ((temperature_mode == (int)TemperatureMode.With_RTD && actual_compensation_mode == 1) || actual_compensation_mode == 3)
            {
                this._DeviceWidget.ShowGroup("TemperatureSensor");
            }
            else
            {
                this._DeviceWidget.HideGroup("TemperatureSensor");
            }

        }

    }
}
