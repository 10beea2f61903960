/*
 * Drives the milliamp output trim widgets. It keeps the shown groups in step with the
 * measurement-point setting held on the analog output configuration widget, and fixes the output
 * at 12 or 20 mA when a widget subscribes. It keeps the 4-20 and 12-20 setpoint fields converted
 * into each other as the user edits, and releases the fixed output when the widget deactivates.
 * The measurement-point value is shared through that other widget's definition, so a change made
 * here is seen by later visibility refreshes. A second mediator, for input trim widgets, only
 * resets the trim start items when its widget closes or deactivates.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using System;
using System.Collections.Generic;
using ProLink.MessageBox;
using PLog;
using System.Linq;

namespace ProLink.DeviceUI
{
    /// <class>MATrimMediator</class>
    /// <description>
    /// This file contains methods and data memebers for MATrim functionality.
    /// </description>
    /// <notes>
    /// N/A
    /// </notes>
    public class MATrimMediator : WidgetMediatorBase
    {
        private const int DonotKnow = 0;
        /// <summary>
        /// Trim label picked from the widget name during subscription; it stays empty for names
        /// outside both lists.
        /// </summary>
        private string mAOutputTrim = string.Empty;
        /// <summary>
        /// One converter instance serves both the setpoint sync and the present-output display.
        /// </summary>
        private ConvertValue4_12_20 _convertValue4_12_20 = new ConvertValue4_12_20();
        /// <summary>
        /// Description text for the latest measurement-point choice, replaced on each visibility
        /// refresh or user change.
        /// </summary>
        string message = string.Empty;

        /// <summary>
        /// Provides mediator methods for MATrim widget control.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>

        public MATrimMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
         : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// SetCurrentView
        /// </summary>
        /// This is used to map Dictionary which is used to in fix current operation
        /// <returns></returns>
        Dictionary<string, string> SetCurrentView()
        {
            // Built anew on every call and handed to MATrimmer; the keys are fixed labels and the
            // values are the device item names the trimmer works with.
            Dictionary<string, string> itemList = new Dictionary<string, string>();
            itemList.Add("MA_OUTPUT_ACTUAL", "PrimarymAOutputActual");
            itemList.Add("MA_OUTPUT_FIXED", "PrimaryMaOutputFixed");
            itemList.Add("MA_OUTPUT_4MA", "TrimPrimaryMAO_4mA");
            itemList.Add("MA_OUTPUT_20MA", "TrimPrimaryMAO_20mA");
            itemList.Add("MA_OUTPUT_FIXCURRENT", "FixCurrentFromPrimaryMAO");
            return itemList;
        }
        /// <summary>
        /// AfterSubscribe
        /// </summary>
        /// This is called when user opens Trim widget. Below method reads the analog output configuration and accordingly shows and hides the groups. 
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        /// <returns></returns>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Runs after the base so the groups match the stored measurement point once the
            // subscription is in place.
            EnableDisableItemsfor2200S();
        }

        private void EnableDisableItemsfor2200S()
        {
            // The setting comes from another widget's definition value: "0" shows both groups, "1"
            // hides the level-shifted group and "2" hides the direct group. A missing definition
            // changes nothing, and any other value is copied to the local item but leaves the
            // groups as they were.
            WidgetDefinition widget = Device.DeviceConfiguration.GetWidgetDefinition("AnalogOutputConfigurationPropertyGridWidget");
            if (widget != null)
            {
                _DeviceWidget.SetValue("DefinemAmeasurementpoint", widget.Value);
                if (widget.Value == "0")
                {
                    message = StringProvider.GetString("MATrimDescription_DontKnowLabel");
                    _DeviceWidget.ShowGroup("4_20mA_Level_Shifted");
                    _DeviceWidget.ShowGroup("12_20mA_Direct");
                }
                else if (widget.Value == "1")
                {
                    message = StringProvider.GetString("MATrimDescription_4_20Label");
                    _DeviceWidget.HideGroup("4_20mA_Level_Shifted");
                    _DeviceWidget.ShowGroup("12_20mA_Direct");
                }
                else if (widget.Value == "2")
                {
                    message = StringProvider.GetString("MATrimDescription_12_20Label");
                    _DeviceWidget.HideGroup("12_20mA_Direct");
                    _DeviceWidget.ShowGroup("4_20mA_Level_Shifted");
                }
            }
        }

        /// <summary>
        /// InitializeSubscription
        /// </summary>
        /// This method is used to set visiblility of Output 4-20mA & 12-20mA
        /// <returns></returns>
        public override void InitializeSubscription()
        {
            // Base subscription first, then visibility, then default setpoints, all before any fix
            // is written.
            base.InitializeSubscription();

            EnableDisableItemsfor2200S();
            _DeviceWidget.SetValue("Level_Shifted_4_20mASetOutputTo", "4.00000");
            _DeviceWidget.SetValue("SetOutputTo", "4.00000");
            message = StringProvider.GetString("MATrimDescription_DontKnowLabel");
            // This second write replaces the 4.00000 written just above, so the direct field
            // starts at 12.00000 while the level-shifted field keeps 4.00000.
            _DeviceWidget.SetValue("SetOutputTo", "12.00000");
            // On HART devices the fix value is written straight to DoPrimaryMaOutputFix: 12 for
            // MaOutputTrim1LabelWidget and 20 for any other widget. The method then returns before
            // the trimmer path below.
            if (Device.IsFeatureEnabled("IsHart"))
            {
                ItemValueCollection resultItems = new ItemValueCollection();
                ItemResultCollection response = null;
                DiagnosticInfoCollection diag = null;
                // This branch checks the device widget's own definition name, while the checks
                // further down use the definition passed to the constructor.
                if (_DeviceWidget.Definition.Name == "MaOutputTrim1LabelWidget")
                {
                    ItemValue value = new ItemValue() { Name = "DoPrimaryMaOutputFix", Value = 12f };
                    resultItems.Add(value);
                    StatusCode status = Device.Write(new OperationContext(), resultItems, out response, out diag);

                }
                else
                {
                    ItemValue value = new ItemValue() { Name = "DoPrimaryMaOutputFix", Value = 20f };
                    resultItems.Add(value);
                    StatusCode status = Device.Write(new OperationContext(), resultItems, out response, out diag);
                }
                return;
            }

            // Widgets named for trim 1 get MilliampTrim1, and the two trim 2 input widgets get
            // MilliampTrim2.
            if (_WidgetDefinition.Name == "4mATrim1OutputWidget" || _WidgetDefinition.Name == "4mATrim1InputWidget" || _WidgetDefinition.Name == "20mATrim1InputWidget" ||
                _WidgetDefinition.Name == "MaOutputTrim1LabelWidget" || _WidgetDefinition.Name == "20mATrim1OutputWidget")
            {
                mAOutputTrim = "MilliampTrim1";
            }
            else if (_WidgetDefinition.Name == "4mATrim2InputWidget" || _WidgetDefinition.Name == "20mATrim2InputWidget")
            {
                mAOutputTrim = "MilliampTrim2";
            }
            Dictionary<string, string> itemValues = SetCurrentView();
            MATrimmer mATrimmer = new MATrimmer(Device, this._DeviceWidget.Context.ResourceProvider, itemValues);
            // The two conditions are exact opposites, so exactly one SetFixedValue call runs.
            // Every widget but 20mATrim1OutputWidget fixes at 12 mA; that one shows 20.00000 and
            // fixes at 20 mA.
            if (_WidgetDefinition.Name != "20mATrim1OutputWidget")
            {
                float actualValue;
                mATrimmer.SetFixedValue(12f, "PrimaryMaOutputFixed", "PrimarymAOutputActual", "FixCurrentFromPrimaryMAO", out actualValue);
            }

            if (_WidgetDefinition.Name == "20mATrim1OutputWidget")
            {
                _DeviceWidget.SetValue("SetOutputTo", "20.00000");
                float actualValue;
                mATrimmer.SetFixedValue(20f, "PrimaryMaOutputFixed", "PrimarymAOutputActual", "FixCurrentFromPrimaryMAO", out actualValue);
            }
        }

        /// <summary>
        /// OnWidgetActivate
        /// </summary>
        /// Method checks the device type and based on that converts the actual output value from 12-20mA to 4-20mA
        /// <returns></returns>
        public override void OnWidgetActivate()
        {
            // Only the two device type codes tested here get the converted reading. For them, the
            // device's actual output goes through Convert_To_4_20 and is shown with six decimals,
            // so a result of 8 appears as 8.000000. Other devices keep whatever the field already
            // shows.
            if (Device.Identity.DeviceTypeCode == 0x39 || Device.Identity.DeviceTypeCode == 0x3A)
            {
                double doublevalue = Device.ReadValue<double>("PrimarymAOutputActual");
                string actualOutput = string.Format("{0:0.000000}", _convertValue4_12_20.Convert_To_4_20(doublevalue));
                _DeviceWidget.SetValue("Level_Shifted_4_20mAPresentOutput", actualOutput);
            }
        }
        /// <summary>
        /// OnWidgetDeactivate
        /// </summary>
        /// <returns></returns>
        public override void OnWidgetDeactivate()
        {
            // Base deactivation runs first, then the fixed output is released through
            // FixMilliamp1.
            base.OnWidgetDeactivate();

            UnFix();

        }

        /// <summary>
        /// UnFix
        /// </summary>
        private void UnFix()
        {
            // The status text returned by UnFixMA is discarded.
            string Status = string.Empty;
            FixMilliamp1 fixMilliamp1 = new FixMilliamp1(Device);
            fixMilliamp1.UnFixMA(out Status);
        }

        /// <summary>
        /// AfterReadItems
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        /// <returns></returns>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Each read completion refreshes group visibility, then updates the 4-20 reading.
            EnableDisableItemsfor2200S();
            // Called as a plain helper, so the present-output field is refreshed after every read,
            // still only for the two device type codes.
            OnWidgetActivate();
        }

        /// <summary>
        /// This handler is used to convert actual 12-20mA to 4-20mA
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        /// <returns></returns>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            try
            {
                // The two setpoint fields mirror each other. Editing the level-shifted field
                // writes its Convert_To_12_20 result, to six decimals, into SetOutputTo, and
                // editing SetOutputTo writes its Convert_To_4_20 result back.
                if (eventArgs.Item.Name == "Level_Shifted_4_20mASetOutputTo")
                {
                    string strVal = string.Format("{0:0.000000}", _convertValue4_12_20.Convert_To_12_20((Convert.ToDouble(eventArgs.Item.Value))));
                    _DeviceWidget.SetValue("SetOutputTo", strVal);
                }
                else if (eventArgs.Item.Name == "SetOutputTo")
                {
                    string strVal = string.Format("{0:0.000000}", _convertValue4_12_20.Convert_To_4_20((Convert.ToDouble(eventArgs.Item.Value))));
                    _DeviceWidget.SetValue("Level_Shifted_4_20mASetOutputTo", strVal);
                }
                else if (eventArgs.Item.Name == "DefinemAmeasurementpoint")
                {
                    // Applies the same three group rules as the visibility refresh, and also
                    // stores the choice in the configuration widget's value so later refreshes
                    // keep it.
                    WidgetDefinition widget = Device.DeviceConfiguration.GetWidgetDefinition("AnalogOutputConfigurationPropertyGridWidget");
                    if (Convert.ToInt32(eventArgs.Item.Value) == 0)
                    {
                        if (widget != null)
                            widget.Value = "0";
                        message = StringProvider.GetString("MATrimDescription_DontKnowLabel");
                        _DeviceWidget.ShowGroup("4_20mA_Level_Shifted");
                        _DeviceWidget.ShowGroup("12_20mA_Direct");
                    }
                    else if (Convert.ToInt32(eventArgs.Item.Value) == 1)
                    {
                        if (widget != null)
                            widget.Value = "1";
                        message = StringProvider.GetString("MATrimDescription_4_20Label");
                        _DeviceWidget.HideGroup("4_20mA_Level_Shifted");
                        _DeviceWidget.ShowGroup("12_20mA_Direct");
                    }
                    else if (Convert.ToInt32(eventArgs.Item.Value) == 2)
                    {
                        if (widget != null)
                            widget.Value = "2";
                        message = StringProvider.GetString("MATrimDescription_12_20Label");
                        _DeviceWidget.HideGroup("12_20mA_Direct");
                        _DeviceWidget.ShowGroup("4_20mA_Level_Shifted");
                    }
                    // Cleared for every value, including ones outside 0 to 2, so the choice is
                    // never left pending as a hot item.
                    _DeviceWidget.ClearHotItem("DefinemAmeasurementpoint");
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

        }

        /// <summary>
        /// Shared by all instances of this mediator and used only by the change handler.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(MATrimMediator));
    }


    #region MA Input Trim Mediator

    /// <summary>
    /// This class is used to unfix the fixed milliamp values from Input Trim 1 & 2
    /// </summary>
    public class MAInputTrimMediator : WidgetMediatorBase
    {
        /// <summary>
        /// MAInputTrimMediator - Method to do initial operations for mA input trim 1 & 2
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public MAInputTrimMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
         : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Method to perform the actions before closing the widget 
        /// </summary>
        public override void BeforeCloseWidget()
        {
            // Close and deactivation both release the trim, so if both events occur the zeros are
            // written twice.
            base.BeforeCloseWidget();
            UnFix();
        }

        /// <summary>
        /// Method to perform the actions on widget deactivation
        /// </summary>
        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();

            UnFix();
        }

        /// <summary>
        /// UnFix
        /// Writes zero to the trim start variables to unfix milliamp values
        /// </summary>
        private void UnFix()
        {
            // Both trim start items are set to 0 whichever trim was running; in simulation
            // mAIActualCurrentBeingMeasured is also set to 2.
            Device.Write("Start4mATrim", 0);
            Device.Write("Start20mATrim", 0);

            if (Device.IsFeatureEnabled("IsSimulation"))
                Device.Write("mAIActualCurrentBeingMeasured", 2);

        }
    }

    #endregion
}
