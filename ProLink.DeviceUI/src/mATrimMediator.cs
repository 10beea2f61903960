/*
 * Runs the milliamp output trim screen. On subscription it fixes the output at 12 mA or 20 mA
 * depending on the widget, and on deactivation it releases the fix through FixMilliamp1. For
 * device type codes 57 and 58, OnWidgetActivate shows the present output on a 4-20 scale.
 * UserValueChanged uses ConvertValue4_12_20 to keep SetOutputTo and
 * Level_Shifted_4_20mASetOutputTo in step. Which groups are visible follows a mode value of "0",
 * "1" or "2" stored on the AnalogOutputConfigurationPropertyGridWidget definition:
 * UserValueChanged writes it, and EnableDisableItemsfor2200S reads it back on subscribe and after
 * each read.
 */
using System;
using System.Collections.Generic;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class mATrimMediator : WidgetMediatorBase
    {
        private readonly ConvertValue4_12_20 _convertValue4_12_20 = new ConvertValue4_12_20();
        readonly Logger log = LogManager.GetCurrentClassLogger();


        public mATrimMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Maps view keys to item names and is handed to MATrimmer. A new dictionary is built on
        /// each call.
        /// </summary>
        private Dictionary<string, string> SetCurrentView()
        {
            return new Dictionary<string, string> {
        {"MA_OUTPUT_ACTUAL",  "PrimarymAOutputActual"},
        {"MA_OUTPUT_FIXED",  "PrimaryMaOutputFixed"},
        {"MA_OUTPUT_4MA", "TrimPrimaryMAO_4mA"},
        {"MA_OUTPUT_20MA", "TrimPrimaryMAO_20mA"},
        {"MA_OUTPUT_FIXCURRENT", "FixCurrentFromPrimaryMAO"}
      };
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableDisableItemsfor2200S();
        }

        private void EnableDisableItemsfor2200S()
        {
            // The mode is read from another widget's definition and copied into
            // DefinemAmeasurementpoint. "0" shows both groups, "1" shows only the direct 12-20
            // group, and "2" shows only the level-shifted 4-20 group. Any other value, or a
            // missing definition, leaves visibility as it is.
            WidgetDefinition widgetDefinition = Device.DeviceConfiguration.GetWidgetDefinition("AnalogOutputConfigurationPropertyGridWidget");
            if (widgetDefinition != null)
            {
                _DeviceWidget.SetValue("DefinemAmeasurementpoint", widgetDefinition.Value);
                if (widgetDefinition.Value == "0")
                {
                    _DeviceWidget.ShowGroup("4_20mA_Level_Shifted");
                    _DeviceWidget.ShowGroup("12_20mA_Direct");
                    return;
                }
                if (widgetDefinition.Value == "1")
                {
                    _DeviceWidget.HideGroup("4_20mA_Level_Shifted");
                    _DeviceWidget.ShowGroup("12_20mA_Direct");
                    return;
                }
                if (widgetDefinition.Value == "2")
                {
                    _DeviceWidget.HideGroup("12_20mA_Direct");
                    _DeviceWidget.ShowGroup("4_20mA_Level_Shifted");
                }
            }
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            EnableDisableItemsfor2200S();

            // The level-shifted field starts at 4 and SetOutputTo ends at 12, because the "4"
            // write is replaced at once. This matches the converter, which maps 4 to 12.
            _DeviceWidget.SetValue("Level_Shifted_4_20mASetOutputTo", "4");
            _DeviceWidget.SetValue("SetOutputTo", "4");
            _DeviceWidget.SetValue("SetOutputTo", "12");

            bool isHart = Device.IsFeatureEnabled("IsHart");

            // HART devices get one DoPrimaryMaOutputFix write, 12.0 for MaOutputTrim1LabelWidget
            // and 20.0 for any other widget, and then return. MATrimmer is never built for them,
            // and the write status is not checked.
            if (isHart)
            {
                ItemValueCollection itemValueCollection = new ItemValueCollection();
                ItemResultCollection itemResultCollection = null;
                DiagnosticInfoCollection diagnosticInfoCollection = null;

                if (_DeviceWidget.Definition.Name == "MaOutputTrim1LabelWidget")
                {
                    ItemValue itemValue = new ItemValue() { Name = "DoPrimaryMaOutputFix", Value = 12.0f };
                    itemValueCollection.Add(itemValue);
                    Device.Write(new OperationContext(), itemValueCollection, out itemResultCollection, out diagnosticInfoCollection);
                }
                else
                {
                    ItemValue itemValue = new ItemValue() { Name = "DoPrimaryMaOutputFix", Value = 20.0f };
                    itemValueCollection.Add(itemValue);
                    Device.Write(new OperationContext(), itemValueCollection, out itemResultCollection, out diagnosticInfoCollection);
                }
                return;
            }

            var currentMA = SetCurrentView();

            MATrimmer trimmer = new MATrimmer(Device, _DeviceWidget.Context.ResourceProvider, currentMA);
            float fixCurrentValue;

            // The two conditions are complementary, so exactly one SetFixedValue call runs. Every
            // widget except 20mATrim1OutputWidget fixes 12 mA; that widget fixes 20 mA and shows
            // "20.00000" in SetOutputTo.
            if (_WidgetDefinition.Name != "20mATrim1OutputWidget")
            {
                trimmer.SetFixedValue(12.0f, "PrimaryMaOutputFixed", "PrimarymAOutputActual", "FixCurrentFromPrimaryMAO", out fixCurrentValue);
            }

            if (_WidgetDefinition.Name == "20mATrim1OutputWidget")
            {
                _DeviceWidget.SetValue("SetOutputTo", "20.00000");
                trimmer.SetFixedValue(20.0f, "PrimaryMaOutputFixed", "PrimarymAOutputActual", "FixCurrentFromPrimaryMAO", out fixCurrentValue);
            }

        }

        public override void OnWidgetActivate()
        {

            if (Device.Identity.DeviceTypeCode == 57 || Device.Identity.DeviceTypeCode == 58)//2200s
            {
                // Converts the actual output to the 4-20 scale with six decimals: 16 mA gives (16
                // − 10) × 2 = 12, shown as "12.000000". Other device types see no change.
                double presentmAOutput = Device.ReadValue<double>("PrimarymAOutputActual");
                string presentOutPut = string.Format("{0:0.000000}", _convertValue4_12_20.Convert_To_4_20(presentmAOutput));
                _DeviceWidget.SetValue("Level_Shifted_4_20mAPresentOutput", presentOutPut);
            }

        }

        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            UnFix();
        }

        private void UnFix()
        {
            string result = string.Empty;
            FixMilliamp1 fixMA = new FixMilliamp1(Device);

            // The result text from UnFixMA is discarded.
            fixMA.UnFixMA(out result);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {

            base.AfterReadItems(source, eventArgs);

            // Each completed read refreshes group visibility, then updates the 4-20 reading.
            EnableDisableItemsfor2200S();
            OnWidgetActivate();

        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            try
            {
                if (eventArgs.Item.Name == "Level_Shifted_4_20mASetOutputTo")
                {
                    string setOutPut = string.Format("{0:0.000000}", _convertValue4_12_20.Convert_To_12_20(Convert.ToDouble(eventArgs.Item.Value)));
                    _DeviceWidget.SetValue("SetOutputTo", setOutPut);
                }
            else if (eventArgs.Item.Name == "SetOutputTo")
            {
                string presentOutPut = string.Format("{0:0.000000}", _convertValue4_12_20.Convert_To_4_20(Convert.ToDouble(eventArgs.Item.Value)));
                _DeviceWidget.SetValue("Level_Shifted_4_20mASetOutputTo", presentOutPut);
            }
            else if (eventArgs.Item.Name == "DefinemAmeasurementpoint")
            {
                //handles the hot items 
                WidgetDefinition wdfn = Device.DeviceConfiguration.GetWidgetDefinition("AnalogOutputConfigurationPropertyGridWidget");
                // The chosen mode is stored on the shared definition before visibility changes, so
                // EnableDisableItemsfor2200S reapplies the same groups after the next read. A
                // value other than 0, 1 or 2 changes nothing except clearing the hot flag.
                if (Convert.ToInt32(eventArgs.Item.Value) == 0)
                {
                    if (wdfn != null)
                        wdfn.Value = "0";
                    _DeviceWidget.ShowGroup("4_20mA_Level_Shifted");
                    _DeviceWidget.ShowGroup("12_20mA_Direct");
                }
                else if (Convert.ToInt32(eventArgs.Item.Value) == 1)
                {
                    if (wdfn != null)
                        wdfn.Value = "1";
                    _DeviceWidget.HideGroup("4_20mA_Level_Shifted");
                    _DeviceWidget.ShowGroup("12_20mA_Direct");

                }
                else if (Convert.ToInt32(eventArgs.Item.Value) == 2)
                {
                    if (wdfn != null)
                        wdfn.Value = "2";
                    _DeviceWidget.HideGroup("12_20mA_Direct");
                    _DeviceWidget.ShowGroup("4_20mA_Level_Shifted");
                }
                _DeviceWidget.ClearHotItem("DefinemAmeasurementpoint");
            }
            }
            catch (Exception ae)
            {
                log.Error("Exception Captured", ae);
            }

        }
    }

    /// <summary>
    /// Converts linearly between the 12-20 and 4-20 scales. Convert_To_4_20 maps 12 to 4 and 20 to
    /// 20, and Convert_To_12_20 maps them back.
    /// </summary>
    public class ConvertValue4_12_20
    {
        public double Convert_To_4_20(double d12_20_Val)
        {
            //y = (x-10)*2
            return (d12_20_Val - 10.0d) * 2.0d;
        }

        public double Convert_To_12_20(double d4_20_Val)
        {
            //y = x/2 + 10
            if (d4_20_Val <= 0)
                return d4_20_Val;
            return d4_20_Val * 0.5d + 10.0d;
        }

    }
}
