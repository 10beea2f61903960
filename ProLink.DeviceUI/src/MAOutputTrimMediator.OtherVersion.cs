/*
 * Drives one step of a milliamp output trim wizard. After a step widget's items are read,
 * AfterReadItems records in _TrimName which of three analog outputs is being trimmed, then fixes
 * that output at 4 or 20 mA. It does this by a simulated write, by a batched HART write chosen by
 * device type code, or through MATrimmer by way of SetValues. SetCurrentView maps _TrimName to
 * that output's item names, AfterSubscribe uses it to show loop current status, and UnFix uses it
 * to release the output when the widget closes or deactivates. Until _TrimName is set, UnFix does
 * nothing.
 */
using System.Collections.Generic;
using System.Resources;
using System.Timers;
using NDDA.Core;
using ProLink.DataEntityLibrary.Common.UOM;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.BarGraph;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Contracts.Instrument;
using ProLink.Core.DataItemViewModel;
using ProLink.Core.Dialogs;
using ProLink.Core.Infrastructure;
using ProLink.Core.UI;
using ProLink.Core.UOM;
using ProLink.DataEntityLibrary.Common;
using ProLink.Infrastructure.Linearization;
using ProLink.Infrastructure.Service;
using ProLink.DeviceUI.COM;

namespace ProLink.DeviceUI
{
    public class MAOutputTrimMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Holds "MilliampTrim1", "MilliampTrim2" or "MilliampTrim3" once AfterReadItems matches a
        /// widget definition name or SetValues is called; it starts empty, which makes UnFix skip
        /// and makes SetCurrentView fall through to the tertiary item names.
        /// </summary>
        private string _TrimName = string.Empty;

        public MAOutputTrimMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
           
        }

        /// <summary>
        /// Before each read, SetOutputTo is seeded with 4 when the simulation feature is on and 0
        /// otherwise, then removed from the widget's hot items at once, the same clearing SetValues
        /// does after its own write.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                _DeviceWidget.SetValue("SetOutputTo", 4);
            }
            else
            {
                _DeviceWidget.SetValue("SetOutputTo", 0);
            }
            _DeviceWidget.ClearHotItem("SetOutputTo");
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // OnWidgetDeactivate also calls UnFix, so one page can release its output twice; each
            // call acts on whatever output _TrimName names at that moment.
            UnFix();
        }

        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            UnFix();
        }

        /// <summary>
        /// Picks the release class by substring test on _TrimName: a name containing
        /// "MilliampTrim1" uses FixMilliamp1, one containing "MilliampTrim2" uses FixMilliamp2, and
        /// any other non-blank name uses FixMilliamp3. UnFixMA reports errors through strErrorMsg,
        /// which this method does not read. Under the simulation feature the chosen output's
        /// actual-value item is also written with 2, the same value in all three branches.
        /// </summary>
        private void UnFix()
        {

            string strErrorMsg = string.Empty;
            // A blank name means no trim step has chosen an output yet, so there is nothing to
            // release.
            if (!string.IsNullOrWhiteSpace(_TrimName))
            {
                if (_TrimName.Contains("MilliampTrim1"))
                {
                    FixMilliamp1 fixMilliamp1 = new FixMilliamp1(Device);
                    fixMilliamp1.UnFixMA(out strErrorMsg);
                    if (Device.IsFeatureEnabled("IsSimulation"))
                    {
                        Device.Write("PrimarymAOutputActual", 2);
                    }
                }
                else if (_TrimName.Contains("MilliampTrim2"))
                {
                    FixMilliamp2 fixMilliamp2 = new FixMilliamp2(Device);
                    fixMilliamp2.UnFixMA(out strErrorMsg);
                    if (Device.IsFeatureEnabled("IsSimulation"))
                    {
                        Device.Write("SecondarymAOutputActual", 2);
                    }
                }
                else
                {
                    FixMilliamp3 fixMilliamp3 = new FixMilliamp3(Device);
                    fixMilliamp3.UnFixMA(out strErrorMsg);
                    if (Device.IsFeatureEnabled("IsSimulation"))
                    {
                        Device.Write("TertiaryMAOActualValue", 2);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new map from the five role keys handed to MATrimmer (actual, fixed, 4 mA trim,
        /// 20 mA trim, fix current) to the item names of the output chosen by _TrimName. For
        /// example "MilliampTrim2" maps MA_OUTPUT_FIXCURRENT to "FixCurrentFromSecondMAO". An empty
        /// or unmatched name falls to the tertiary names.
        /// </summary>
        private Dictionary<string, string> SetCurrentView()
        {
            Dictionary<string, string> dictinaryView = new Dictionary<string, string>();
            if (_TrimName.Contains("MilliampTrim1"))
            {
                dictinaryView["MA_OUTPUT_ACTUAL"] = "PrimarymAOutputActual";
                dictinaryView["MA_OUTPUT_FIXED"] = "PrimaryMaOutputFixed";
                dictinaryView["MA_OUTPUT_4MA"] = "TrimPrimaryMAO_4mA";
                dictinaryView["MA_OUTPUT_20MA"] = "TrimPrimaryMAO_20mA";
                dictinaryView["MA_OUTPUT_FIXCURRENT"] = "FixCurrentFromPrimaryMAO";
            }
            else if (_TrimName.Contains("MilliampTrim2"))
            {
                dictinaryView["MA_OUTPUT_ACTUAL"] = "SecondarymAOutputActual";
                dictinaryView["MA_OUTPUT_FIXED"] = "SecondaryMaOutputFixed";
                dictinaryView["MA_OUTPUT_4MA"] = "TrimSecondaryMAO_4mA";
                dictinaryView["MA_OUTPUT_20MA"] = "TrimSecondaryMAO_20mA";
                dictinaryView["MA_OUTPUT_FIXCURRENT"] = "FixCurrentFromSecondMAO";
            }
            else
            {
                dictinaryView["MA_OUTPUT_ACTUAL"] = "TertiaryMAOActualValue";
                dictinaryView["MA_OUTPUT_FIXED"] = "TertiaryMAOFixedValue";
                dictinaryView["MA_OUTPUT_4MA"] = "TertiaryMAO3Start4mATrim";
                dictinaryView["MA_OUTPUT_20MA"] = "TertiaryMAO3Start20mATrim";
                dictinaryView["MA_OUTPUT_FIXCURRENT"] = "TertiaryMAO3FixedMode";
            }
            return dictinaryView;
        }

        /// <summary>
        /// Acts only when _TrimName equals "MilliampTrim1" exactly, unlike the substring tests in
        /// UnFix and SetCurrentView; for other outputs, or before AfterReadItems or SetValues has
        /// set the name, the status control is left alone.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            Dictionary<string, string> dictinaryView = SetCurrentView();
            if (_TrimName == "MilliampTrim1")
            {
                MATrimmer maTrimmer = new MATrimmer(Device, _DeviceWidget.Context.ResourceProvider, dictinaryView);
                // The starting true is always replaced, because the callee must assign an out
                // argument.
                bool _IsLoopCurrentEnable = true;
                maTrimmer.IsLoopCurrentEnabled(out _IsLoopCurrentEnable);
                IProLinkStatusControl statusControl = _DeviceWidget.GetControl("LoopControlStatus") as IProLinkStatusControl;
                if (!_IsLoopCurrentEnable)
                {
                    // A disabled status is shown only if the device configuration defines a
                    // Bell202HARTLoopCurrentMode tag; if it does not, the method returns and the
                    // control keeps whatever status it had.
                    var item = _DeviceWidget.Context.Device.NDDADeviceConfiguration.GetDataItemTag("Bell202HARTLoopCurrentMode");
                    if (item == null)
                    {
                        return;
                    }
                    if (statusControl != null)
                    {
                        statusControl = _DeviceWidget.GetControl("LoopControlStatus") as IProLinkStatusControl;
                        statusControl.SetStatus("LoopCurrentDisabled");
                    }
                }
                else
                {
                    if (statusControl != null)
                    {
                        statusControl.SetStatus("LoopCurrentEnabled");
                    }
                }
            }
        }
        /// <summary>
        /// Each trim step widget is recognised by its definition name. Its block sets _TrimName and
        /// fixes the output at that step's current by one of three paths. Under the simulation
        /// feature it writes a near-4 or near-20 actual value, only when Bell202HARTLoopCurrentMode
        /// reads true. Under the HART feature it writes a selector and a fix value in one batch.
        /// Otherwise SetValues goes through MATrimmer. The three CWTask widget names only select
        /// the output.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The two result collections receive the out values of whichever batched write runs
            // and are not inspected afterwards. Each block tests a different literal name, so at
            // most one block fills userWriteCollection per call.
            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            ItemValueCollection userWriteCollection = new ItemValueCollection();
            // 4 mA step for the primary output.
            if (_DeviceWidget.Definition.Name == "4mATrim1OutputWidget")
            {
                _TrimName = "MilliampTrim1";
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    bool isValue = _DeviceWidget.Device.ReadValue<bool>("Bell202HARTLoopCurrentMode");
                    if (isValue)
                    {
                        Device.Write("PrimarymAOutputActual", (double)3.999);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _TrimName == "MilliampTrim1")
                {
                    _DeviceWidget.SetValue("SetOutputTo", 4.0F);
                    // Device type code chooses the write shape. Code 30 writes the fix item alone
                    // with the single-item Write. Codes 52 and 58 batch DoPrimaryMaOutputFix
                    // alone. The listed group batches an AnalogOutValuePrimary selector, then the
                    // fix. Every other code batches AnalogOutValue, then the fix.
                    if (Device.Identity.DeviceTypeCode == 30)
                    {
                        Device.Write("FixCurrentFromPrimaryMAO", 4.0F);
                    }
                    else if (Device.Identity.DeviceTypeCode == 52 || Device.Identity.DeviceTypeCode == 58)
                    {
                        // Types 52 and 58 write the fix value alone, without an analog-output selector,
                        // unlike the grouped types below.
                        ItemValue value = new ItemValue(){Name = "DoPrimaryMaOutputFix", Value = (float)4.0 };
                        userWriteCollection.Add(value);
                        StatusCode statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection,
                            out diagnosticInfoCollection);
                    }
                    else if (Device.Identity.DeviceTypeCode == 361 || Device.Identity.DeviceTypeCode == 37 ||
                             Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 39 ||
                             Device.Identity.DeviceTypeCode == 42 || Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 36)
                    {
                        int index = 0;
                        // For the grouped types the primary selector is 0 when
                        // UniversalHartRevision is 7 and 1 for any other revision; for example,
                        // revision 5 gives 1.
                        index = Device.Identity.UniversalHartRevision == 7 ? 0 : 1;

                        // The selector is added to the batch ahead of the fix value, and both go
                        // in a single Device.Write call.
                        ItemValue value = new ItemValue() { Name = "AnalogOutValuePrimary", Value = index };
                        userWriteCollection.Add(value);

                         value = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = (float)4.0 };
                        userWriteCollection.Add(value);
                        StatusCode statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection, out diagnosticInfoCollection);
                    }
                    else
                    {
                        // Outside the listed codes, the primary selector defaults to 1; codes 61
                        // and 23 use 0.
                        int index = 1;
                        if (Device.Identity.DeviceTypeCode == 61 || Device.Identity.DeviceTypeCode == 23)
                        {
                            index = 0;
                        }
                        ItemValue value = new ItemValue() { Name = "AnalogOutValue", Value = index };
                        userWriteCollection.Add(value);

                        value = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = (float)4.0 };
                        userWriteCollection.Add(value);
                        StatusCode statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection, out diagnosticInfoCollection);
                    }
                }
                else
                {
                    // With neither the simulation nor the HART feature, SetValues shows 4 in
                    // SetOutputTo, rebuilds the primary item map and lets MATrimmer fix the
                    // output.
                    SetValues(4.0f, _TrimName, "PrimaryMaOutputFixed", "PrimarymAOutputActual", "FixCurrentFromPrimaryMAO");
                }
            }
            if (_DeviceWidget.Definition.Name == "20mATrim1OutputWidget")
            {
                // At the 20 mA step the Back button of mATrim1Wizard is disabled; if that widget
                // is not found or is not a WizardWidget, this is skipped without error.
                IDeviceWidget widget = Device.Context.GetWidget("mATrim1Wizard");
                if (widget != null)
                {
                    WizardWidget wizardWidget = widget.Widget as WizardWidget;
                    if (wizardWidget != null) wizardWidget.SetBackButtonState(false);
                }
                _TrimName = "MilliampTrim1";
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    // Unlike the 4 mA step, the simulation path here also sets SetOutputTo, using
                    // the int 20 where the HART path uses 20.0F.
                    _DeviceWidget.SetValue("SetOutputTo", 20);
                    bool isValue = _DeviceWidget.Device.ReadValue<bool>("Bell202HARTLoopCurrentMode");
                    if (isValue)
                    {
                        Device.Write("PrimarymAOutputActual", (double)19.998);
                    }

                }
                else if (Device.IsFeatureEnabled("IsHart") && _TrimName == "MilliampTrim1")
                {
                    _DeviceWidget.SetValue("SetOutputTo", 20.0F);
                    // The same type code branching as the 4 mA step, with 20.0 in place of 4.0 in
                    // every write.
                    if (Device.Identity.DeviceTypeCode == 30)
                    {
                        Device.Write("FixCurrentFromPrimaryMAO", 20.0F);
                    }
                    else if (Device.Identity.DeviceTypeCode == 52 || Device.Identity.DeviceTypeCode == 58)
                    {
                        ItemValue value = new ItemValue() { Name = "DoPrimaryMaOutputFix", Value = (float)20.0 };
                        userWriteCollection.Add(value);
                        StatusCode statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection,
                            out diagnosticInfoCollection);

                    }
                    else if (Device.Identity.DeviceTypeCode == 361 || Device.Identity.DeviceTypeCode == 37 ||
                             Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 39 ||
                             Device.Identity.DeviceTypeCode == 42 || Device.Identity.DeviceTypeCode == 41 ||
                             Device.Identity.DeviceTypeCode == 36)
                    {
                        int index = 1;
                        index = Device.Identity.UniversalHartRevision == 7 ? 0 : 1;

                        ItemValue value = new ItemValue() { Name = "AnalogOutValuePrimary", Value = index };
                        userWriteCollection.Add(value);

                        value = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = (float)20.0 };
                        userWriteCollection.Add(value);
                        StatusCode statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection, out diagnosticInfoCollection);
                    }
                    else
                    {
                        int index = 1;
                        if (Device.Identity.DeviceTypeCode == 61 || Device.Identity.DeviceTypeCode == 23)
                        {
                            index = 0;
                        }
                        ItemValue value = new ItemValue() { Name = "AnalogOutValue", Value = index };
                        userWriteCollection.Add(value);

                        value = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = (float)20.0 };
                        userWriteCollection.Add(value);
                        StatusCode statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection, out diagnosticInfoCollection);
                    }
                }
                else
                {
                    SetValues(20.0f, _TrimName, "PrimaryMaOutputFixed", "PrimarymAOutputActual", "FixCurrentFromPrimaryMAO");
                }

            }
            // 20 mA step for the secondary output; it disables Back on mATrim2Wizard in the same
            // way.
            if (_DeviceWidget.Definition.Name == "20mATrim2OutputWidget")
            {
                IDeviceWidget widget = Device.Context.GetWidget("mATrim2Wizard");
                if (widget != null)
                {
                    WizardWidget wizardWidget = widget.Widget as WizardWidget;
                    if (wizardWidget != null) wizardWidget.SetBackButtonState(false);
                }

                _TrimName = "MilliampTrim2";
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    _DeviceWidget.SetValue("SetOutputTo", 20);
                    bool isValue = _DeviceWidget.Device.ReadValue<bool>("Bell202HARTLoopCurrentMode");
                    if (isValue)
                    {
                        Device.Write("SecondarymAOutputActual", (double)19.998);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _TrimName == "MilliampTrim2")
                {

                    StatusCode statusCode;
                    int index = 0;
                  
                    // The secondary output has no special case for codes 30, 52 or 58; those codes
                    // take the general branch below.
                    if (Device.Identity.DeviceTypeCode == 361 || Device.Identity.DeviceTypeCode == 37 ||
                            Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 39 ||
                            Device.Identity.DeviceTypeCode == 42 || Device.Identity.DeviceTypeCode == 41 ||
                            Device.Identity.DeviceTypeCode == 36)
                    {
                        // For the grouped types the secondary selector is 1 at revision 7 and 2
                        // otherwise, one above the primary values, and the fix value goes through
                        // DoSecondaryMAFix.
                        index = Device.Identity.UniversalHartRevision == 7 ? 1 : 2;
                        _DeviceWidget.SetValue("SetOutputTo", 20.0F);
                        ItemValue value = new ItemValue() { Name = "AnalogOutValueSecondary", Value = index };
                        userWriteCollection.Add(value);

                         value = new ItemValue() { Name = "DoSecondaryMAFix", Value = (float)20.0 };
                        userWriteCollection.Add(value);
                        statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection, out diagnosticInfoCollection);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("SetOutputTo", 20.0F);
                        // Outside the listed codes the secondary selector defaults to 2; codes 61
                        // and 23 use 1, again one above the primary defaults.
                        index = 2;
                        if (Device.Identity.DeviceTypeCode == 61 || Device.Identity.DeviceTypeCode == 23)
                        {
                            index = 1;
                        }
                        ItemValue value = new ItemValue() { Name = "AnalogOutValue", Value = index };
                        userWriteCollection.Add(value);

                        value = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = (float)20.0 };
                        userWriteCollection.Add(value);
                        statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection, out diagnosticInfoCollection);
                    }
                }
                else
                {
                    // The non-HART path passes the secondary item names, so MATrimmer fixes output
                    // 2.
                    SetValues(20.0f, _TrimName, "SecondaryMaOutputFixed", "SecondarymAOutputActual", "FixCurrentFromSecondMAO");
                }
            }
            // 4 mA step for the secondary output, with the same selector rules as the 20 mA step.
            if (_DeviceWidget.Definition.Name == "4mATrim2OutputWidget")
            {
                _TrimName = "MilliampTrim2";
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    bool isValue = _DeviceWidget.Device.ReadValue<bool>("Bell202HARTLoopCurrentMode");
                    if (isValue)
                    {
                        Device.Write("SecondarymAOutputActual", (double)3.998);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _TrimName == "MilliampTrim2")
                {
                    int index = 0;
                    StatusCode statusCode;
                    if (Device.Identity.DeviceTypeCode == 361 || Device.Identity.DeviceTypeCode == 37 ||
                           Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 39 ||
                           Device.Identity.DeviceTypeCode == 42 || Device.Identity.DeviceTypeCode == 41 ||
                           Device.Identity.DeviceTypeCode == 36)
                    {
                        index = Device.Identity.UniversalHartRevision == 7 ? 1 : 2;

                        ItemValue value = new ItemValue() { Name = "AnalogOutValueSecondary", Value = index };
                        userWriteCollection.Add(value);

                        value = new ItemValue() { Name = "DoSecondaryMAFix", Value = (float)4.0 };
                        userWriteCollection.Add(value);
                        statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection, out diagnosticInfoCollection);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("SetOutputTo", 4.0F);
                        index = 2;
                        if (Device.Identity.DeviceTypeCode == 61 || Device.Identity.DeviceTypeCode == 23)
                        {
                            index = 1;
                        }
                        ItemValue value = new ItemValue() { Name = "AnalogOutValue", Value = index };
                        userWriteCollection.Add(value);

                        value = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = (float)4.0 };
                        userWriteCollection.Add(value);
                        statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection, out diagnosticInfoCollection);
                    }
                }
                else
                {
                    SetValues(4.0F, _TrimName, "SecondaryMaOutputFixed", "SecondarymAOutputActual", "FixCurrentFromSecondMAO");
                }
            }
            // 4 mA step for the tertiary output.
            if (_DeviceWidget.Definition.Name == "4mATrim3OutputWidget")
            {
                _TrimName = "MilliampTrim3";
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    bool isValue = _DeviceWidget.Device.ReadValue<bool>("Bell202HARTLoopCurrentMode");
                    if (isValue)
                    {
                        Device.Write("TertiaryMAOActualValue", (double)3.998);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _TrimName == "MilliampTrim3")
                {
                    // The tertiary HART path has no device type branching: the AnalogOutValue
                    // selector is always 2, and the fix value goes through TertiaryMAO3FixedMode.
                    _DeviceWidget.SetValue("SetOutputTo", 4.0F);
                    int index = 2;
                    ItemValue value = new ItemValue() { Name = "AnalogOutValue", Value = index };
                    userWriteCollection.Add(value);

                    value = new ItemValue() { Name = "TertiaryMAO3FixedMode", Value = (float)4.0 };
                    userWriteCollection.Add(value);
                    StatusCode statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection, out diagnosticInfoCollection);
                }
                else
                {
                    SetValues(4.0F, _TrimName, "TertiaryMAOFixedValue", "TertiaryMAOActualValue", "TertiaryMAO3FixedMode");
                }
            }

            // 20 mA step for the tertiary output; it disables Back on mATrim3Wizard in the same
            // way and then writes 20 through the same items as the 4 mA step.
            if (_DeviceWidget.Definition.Name == "20mATrim3OutputWidget")
            {
                IDeviceWidget widget = Device.Context.GetWidget("mATrim3Wizard");
                if (widget != null)
                {
                    WizardWidget wizardWidget = widget.Widget as WizardWidget;
                    if (wizardWidget != null) wizardWidget.SetBackButtonState(false);
                }
                _TrimName = "MilliampTrim3";
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    _DeviceWidget.SetValue("SetOutputTo", 20);
                    bool isValue = _DeviceWidget.Device.ReadValue<bool>("Bell202HARTLoopCurrentMode");
                    if (isValue)
                    {
                        Device.Write("TertiaryMAOActualValue", (double)19.998);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _TrimName == "MilliampTrim3")
                {
                    _DeviceWidget.SetValue("SetOutputTo", 20.0F);
                    int index = 2;
                    ItemValue value = new ItemValue() { Name = "AnalogOutValue", Value = index };
                    userWriteCollection.Add(value);

                    value = new ItemValue() { Name = "TertiaryMAO3FixedMode", Value = (float)20.0 };
                    userWriteCollection.Add(value);
                    StatusCode statusCode = Device.Write(new OperationContext(), userWriteCollection, out itemResultCollection, out diagnosticInfoCollection);
                }
                else
                {
                    SetValues(20.0f, _TrimName, "TertiaryMAOFixedValue", "TertiaryMAOActualValue", "TertiaryMAO3FixedMode");
                }

            }

            // The task widgets only set _TrimName, so that a later UnFix, SetCurrentView or
            // AfterSubscribe acts on that output; no current is fixed here.
            if (_DeviceWidget.Definition.Name == "CWTask520mAPrimarymAOutputActualWidget")
            {
                _TrimName = "MilliampTrim1";

            }
            if (_DeviceWidget.Definition.Name == "CWTask520mASecodarymAOutputActualWidget")
            {
                _TrimName = "MilliampTrim2";
            }

            if (_DeviceWidget.Definition.Name == "CWTask520mATertiarymAOutputActualWidget")
            {
                _TrimName = "MilliampTrim3";
            }
        }
        /// <summary>
        /// Shows value in SetOutputTo, then sets _TrimName to trimName so that SetCurrentView
        /// builds that output's map. It creates an MATrimmer over the map and asks it to fix value
        /// using the three item names given, then clears SetOutputTo from the hot items. For
        /// example, SetValues(20.0f, "MilliampTrim2", "SecondaryMaOutputFixed", ...) fixes output 2
        /// at 20 mA. The actual value MATrimmer returns in setActualValue is not used.
        /// </summary>
        public void SetValues(float value,string trimName,string maoutputfixed, string maoutputactual, string maoutputfixcurrent)
        {
           
            _DeviceWidget.SetValue("SetOutputTo", value);
            // This must come before SetCurrentView, because the map is built from _TrimName;
            // setting it afterwards would map the previously chosen output.
            _TrimName = trimName;
            Dictionary<string, string> dictinaryView = SetCurrentView();
            MATrimmer maTrimmer = new MATrimmer(Device, _DeviceWidget.Context.ResourceProvider, dictinaryView);
            float setActualValue;
            maTrimmer.SetFixedValue(value, maoutputfixed, maoutputactual, maoutputfixcurrent, out setActualValue);
            _DeviceWidget.ClearHotItem("SetOutputTo");
        }
    }
}
