/*
 * Drives the steps that fix a milliamp output at 4 or 20 mA during trim, for up to three outputs.
 * After each read, AfterReadItems picks a branch from the widget definition name, stores the
 * output in _trimName, and fixes the current by one of three routes: under simulation it writes a
 * reading close to the target, on HART devices it writes fix items chosen by device type code, and
 * otherwise SetValues hands the job to MATrimmer with item names from SetCurrentView. _trimName is
 * the state that AfterSubscribe, SetCurrentView and UnFix read, and UnFix releases the fix when
 * the widget is deactivated or closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Infrastructure;
using ProLink.Controls;
using ProLink.Core.UI;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// One instance serves whichever widget it is attached to, so the same class handles the 4 mA
    /// and 20 mA steps of each of the three outputs as well as the comm test widgets, telling them
    /// apart only by the widget definition name.
    /// </summary>
    public class mAOutputTrimMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Holds MilliampTrim1, MilliampTrim2 or MilliampTrim3 once a recognized widget has been
        /// read, and is empty until then. It is public, so other code can also set it.
        /// SetCurrentView and UnFix test it with Contains, so any non-empty value that contains
        /// neither of the first two names is treated as the third output.
        /// </summary>
        public String _trimName = string.Empty;
        public mAOutputTrimMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Seeds the SetOutputTo display before the read completes: 4 under simulation and 0
            // otherwise. Most branches of AfterReadItems overwrite it with the step's target. The
            // simulation branches of the 4 mA steps do not, so they keep showing the 4 seeded
            // here.
            if (Device.IsFeatureEnabled("IsSimulation"))
                _DeviceWidget.SetValue("SetOutputTo", 4);
            else
                _DeviceWidget.SetValue("SetOutputTo", 0);
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // UnFix is called on close as well as on deactivate, so leaving the widget by either
            // route releases the output named in _trimName.
            UnFix();
        }

        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            UnFix();
        }

        /// <summary>
        /// Releases the fixed current on the output in _trimName through the matching FixMilliamp
        /// class and discards the response text. Under simulation it also writes 2 to that output's
        /// actual item. An empty or whitespace _trimName, as before the first recognized
        /// AfterReadItems, makes this do nothing. A name that contains neither MilliampTrim1 nor
        /// MilliampTrim2 goes to the third output.
        /// </summary>
        private void UnFix()
        {
            string response = String.Empty;
            if (!string.IsNullOrWhiteSpace(_trimName))
            {
                if (_trimName.Contains("MilliampTrim1"))
                {
                    FixMilliamp1 fixMilliamp = new FixMilliamp1(Device);
                    fixMilliamp.UnFixMA(out response);

                    if (Device.IsFeatureEnabled("IsSimulation"))
                        Device.Write("PrimarymAOutputActual", 2);
                }
                else if (_trimName.Contains("MilliampTrim2"))
                {
                    FixMilliamp2 fixMilliamp = new FixMilliamp2(Device);
                    fixMilliamp.UnFixMA(out response);

                    if (Device.IsFeatureEnabled("IsSimulation"))
                        Device.Write("SecondarymAOutputActual", 2);
                }
                else
                {
                    FixMilliamp3 fixMilliamp = new FixMilliamp3(Device);
                    fixMilliamp.UnFixMA(out response);

                    if (Device.IsFeatureEnabled("IsSimulation"))
                        Device.Write("TertiaryMAOActualValue", 2);
                }
            }
        }

        /// <summary>
        /// Maps the five generic keys that MATrimmer takes to the item names of the output in
        /// _trimName, building a new dictionary on each call. Example: with MilliampTrim2,
        /// MA_OUTPUT_4MA maps to TrimSecondaryMAO_4mA and MA_OUTPUT_FIXCURRENT maps to
        /// FixCurrentFromSecondMAO. Because the last branch is a plain else, an empty _trimName
        /// yields the tertiary names.
        /// </summary>
        private Dictionary<string, string> SetCurrentView()
        {
            Dictionary<string, string> dictDds = new Dictionary<string, string>();

            if (_trimName.Contains("MilliampTrim1"))
            {
                dictDds["MA_OUTPUT_ACTUAL"] = "PrimarymAOutputActual";
                dictDds["MA_OUTPUT_FIXED"] = "PrimaryMaOutputFixed";
                dictDds["MA_OUTPUT_4MA"] = "TrimPrimaryMAO_4mA";
                dictDds["MA_OUTPUT_20MA"] = "TrimPrimaryMAO_20mA";
                dictDds["MA_OUTPUT_FIXCURRENT"] = "FixCurrentFromPrimaryMAO";
            }
            else if (_trimName.Contains("MilliampTrim2"))
            {
                dictDds["MA_OUTPUT_ACTUAL"] = "SecondarymAOutputActual";
                dictDds["MA_OUTPUT_FIXED"] = "SecondaryMaOutputFixed";
                dictDds["MA_OUTPUT_4MA"] = "TrimSecondaryMAO_4mA";
                dictDds["MA_OUTPUT_20MA"] = "TrimSecondaryMAO_20mA";
                dictDds["MA_OUTPUT_FIXCURRENT"] = "FixCurrentFromSecondMAO";
            }
            else
            {
                dictDds["MA_OUTPUT_ACTUAL"] = "TertiaryMAOActualValue";
                dictDds["MA_OUTPUT_FIXED"] = "TertiaryMAOFixedValue";
                dictDds["MA_OUTPUT_4MA"] = "TertiaryMAO3Start4mATrim";
                dictDds["MA_OUTPUT_20MA"] = "TertiaryMAO3Start20mATrim";
                dictDds["MA_OUTPUT_FIXCURRENT"] = "TertiaryMAO3FixedMode";
            }

            return dictDds;
        }

        /// <summary>
        /// Reads _trimName as it stands when called. While it is still empty, or names another
        /// output, nothing is done beyond base and building the map.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            var dictDds = SetCurrentView();

            // This is an exact comparison, unlike the Contains tests in SetCurrentView, so the
            // loop current check runs only for the first output.
            if (_trimName == "MilliampTrim1")
            {
                MATrimmer trim = new MATrimmer(Device, _DeviceWidget.Context.ResourceProvider, dictDds);
                // The out argument replaces this initial true with whatever MATrimmer reports.
                bool isLoopCurrentEnabled = true;
                trim.IsLoopCurrentEnabled(out isLoopCurrentEnabled);

                // The status control is fetched before the enabled test. Both outcomes write to it
                // only when it exists and implements IProLinkStatusControl.
                IProLinkStatusControl statusControl = _DeviceWidget.GetControl("LoopControlStatus") as IProLinkStatusControl;
                if (!isLoopCurrentEnabled)
                {
                    // When loop current is disabled but the device configuration has no tag for
                    // Bell202HARTLoopCurrentMode, the method returns and the status control is
                    // left unchanged.
                    if (_DeviceWidget.Context.Device.NDDADeviceConfiguration.GetDataItemTag("Bell202HARTLoopCurrentMode") == null)
                        return;

                    if(statusControl != null)
                    {
                        statusControl = _DeviceWidget.GetControl("LoopControlStatus") as IProLinkStatusControl;
                        statusControl.SetStatus("LoopCurrentDisabled");
                        return;
                    }
                }
                else
                {
                    if(statusControl != null)
                    {
                        // The enabled state is shown whenever the control exists, with no tag
                        // check, unlike the disabled case.
                        statusControl.SetStatus("LoopCurrentEnabled");
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the widget definition name. The trim regions test different names, so at
        /// most one of them acts per call. Each region sets _trimName first, because SetValues,
        /// UnFix and the HART tests depend on it. Inside a region the routes are exclusive:
        /// simulation is checked first, then HART, and otherwise SetValues.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            ItemResultCollection resultCollection = null;
            DiagnosticInfoCollection infoCollection = null;
            // One collection is shared by every region. Because only one region runs per call,
            // each batch write carries only the items that region added.
            ItemValueCollection valCollection = new ItemValueCollection();

            #region 4mATrim1OutWidget
            if (_DeviceWidget.Definition.Name == "4mATrim1OutputWidget")
            {
                _trimName = "MilliampTrim1";
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    // In simulation, the actual item is written only when loop current mode reads
                    // true or the device type code is 7 or 21. The value 3.999 is just below the 4
                    // mA target.
                    if ((_DeviceWidget.Device.ReadValue<Boolean>("Bell202HARTLoopCurrentMode")) || Device.Identity.DeviceTypeCode == 7 || Device.Identity.DeviceTypeCode == 21)
                    {
                        Device.Write("PrimarymAOutputActual", 3.999);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _trimName == "MilliampTrim1")
                {
                    _DeviceWidget.SetValue("SetOutputTo", 4.0f);
                    // Each device type group takes a different write. Type 30 writes the fix item
                    // directly, while types 52 and 58 use their own fix item.
                    if (Device.Identity.DeviceTypeCode == 30)
                    {
                        Device.Write("FixCurrentFromPrimaryMAO", 4.0f);
                    }
                    else if (Device.Identity.DeviceTypeCode == 75)
                    {
                        // Code 75 writes through _DeviceWidget.Device rather than Device, to an
                        // item of its own.
                        _DeviceWidget.Device.Write("mAPrimaryFixvalue", 4.0f);
                    }
                    else if (Device.Identity.DeviceTypeCode == 52 || Device.Identity.DeviceTypeCode == 58)
                    {
                        var item1 = new ItemValue() { Name = "DoPrimaryMaOutputFix", Value = 4.0f };
                        valCollection.Add(item1);
                        // The per-item results and diagnostics returned through resultCollection
                        // and infoCollection are not examined here.
                        Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                    }
                    else if (Device.Identity.DeviceTypeCode == 361 || Device.Identity.DeviceTypeCode == 37 || Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 39 || Device.Identity.DeviceTypeCode == 42 || Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 36)
                    {
                        int index = 0;
                        // With codes 361, 37, 38, 39, 42, 41 or 36, the selector is 0 when the
                        // device's universal HART revision is 7 and 1 otherwise. Example: a
                        // revision 7 device sends 0, a revision 5 device sends 1. The selector is
                        // placed ahead of the fix value in the same batch.
                        index = Device.Identity.UniversalHartRevision == 7 ? 0 : 1;

                        var item1 = new ItemValue() { Name = "AnalogOutValuePrimary", Value = index };
                        valCollection.Add(item1);
                        item1 = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = 4.0f };
                        valCollection.Add(item1);
                        Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                    }
                    else
                    {
                        // Every code not handled above sends AnalogOutValue 1, except codes 61,
                        // 23, 70, 71, 76 and 82, which send 0. In both cases the fix value goes to
                        // FixCurrentFromPrimaryMAO.
                        int index = 1;
                        if (Device.Identity.DeviceTypeCode == 61 || Device.Identity.DeviceTypeCode == 23 || Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 82)
                        {
                            index = 0;
                        }
                        {
                            var item1 = new ItemValue() { Name = "AnalogOutValue", Value = index };
                            valCollection.Add(item1);
                            item1 = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = 4.0f };
                            valCollection.Add(item1);
                            Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                        }
                    }
                }
                else
                {
                    // With neither simulation nor HART, SetValues sets SetOutputTo and has
                    // MATrimmer fix the primary output at 4 mA, using the primary item names.
                    SetValues(4.0f, _trimName, "PrimaryMaOutputFixed", "PrimarymAOutputActual", "FixCurrentFromPrimaryMAO");
                }
            }

            #endregion

            #region 20mATrim1OutWidget

            // The 20 mA step repeats the 4 mA step with 20 as the target. It also turns off the
            // Back button of mATrim1Wizard, but only when that widget exists and is a
            // WizardWidget.
            if (_DeviceWidget.Definition.Name == "20mATrim1OutputWidget")
            {
                IDeviceWidget mATrim1Wizard = Device.Context.GetWidget("mATrim1Wizard");
                if (mATrim1Wizard != null)
                {
                    WizardWidget wizard = mATrim1Wizard.Widget as WizardWidget;
                    if (wizard != null)
                        wizard.SetBackButtonState(false);
                }

                _trimName = "MilliampTrim1";

                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    // Simulation sets SetOutputTo as the int 20 here, while the HART path uses the
                    // float 20.0f.
                    _DeviceWidget.SetValue("SetOutputTo", 20);

                    if ((_DeviceWidget.Device.ReadValue<Boolean>("Bell202HARTLoopCurrentMode"))||Device.Identity.DeviceTypeCode == 7 || Device.Identity.DeviceTypeCode == 21)
                    {
                        // The value 19.998 is written under the same loop current mode or code 7
                        // or 21 condition as the 4 mA step.
                        Device.Write("PrimarymAOutputActual", 19.998);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _trimName == "MilliampTrim1")
                {
                    _DeviceWidget.SetValue("SetOutputTo", 20.0f);
                    if (Device.Identity.DeviceTypeCode == 30)
                    {
                        Device.Write("FixCurrentFromPrimaryMAO", 20.0f);
                    }
                    else if (Device.Identity.DeviceTypeCode == 75)
                    {
                        _DeviceWidget.Device.Write("mAPrimaryFixvalue", 20.0f);
                    }
                    else if (Device.Identity.DeviceTypeCode == 52 || Device.Identity.DeviceTypeCode == 58)
                    {
                        var item1 = new ItemValue() { Name = "DoPrimaryMaOutputFix", Value = 20.0f };
                        valCollection.Add(item1);
                        Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                    }
                    else if (Device.Identity.DeviceTypeCode == 361 || Device.Identity.DeviceTypeCode == 37 || Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 39 || Device.Identity.DeviceTypeCode == 42 || Device.Identity.DeviceTypeCode == 41||Device.Identity.DeviceTypeCode == 36)
                    {
                        int index = 1;
                        // The initial 1 is replaced at once by the revision test, which gives the
                        // same 0 or 1 as in the 4 mA step.
                        index = Device.Identity.UniversalHartRevision == 7 ? 0 : 1;
                        {
                            var item1 = new ItemValue() { Name = "AnalogOutValuePrimary", Value = index };
                            valCollection.Add(item1);
                            item1 = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = 20.0f };
                            valCollection.Add(item1);
                            Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                        }
                    }
                    else
                    {
                        int index = 1;
                        if (Device.Identity.DeviceTypeCode == 61 || Device.Identity.DeviceTypeCode == 23 || Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 82)
                        {
                            index = 0;
                        }
                        {
                            var item1 = new ItemValue() { Name = "AnalogOutValue", Value = index };
                            valCollection.Add(item1);
                            item1 = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = 20.0f };
                            valCollection.Add(item1);
                            Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                        }
                    }
                }
                else
                {
                    SetValues(20.0f, _trimName, "PrimaryMaOutputFixed", "PrimarymAOutputActual", "FixCurrentFromPrimaryMAO");
                }
            }
            #endregion

            #region 20mATrim2OutWidget
            // The second output's 20 mA step has the same Back button handling on mATrim2Wizard
            // and the same three routes, with the secondary item names.
            if (_DeviceWidget.Definition.Name == "20mATrim2OutputWidget")
            {
                IDeviceWidget mATrim2Wizard = Device.Context.GetWidget("mATrim2Wizard");
                if (mATrim2Wizard != null)
                {
                    WizardWidget wizard = mATrim2Wizard.Widget as WizardWidget;
                    if (wizard != null)
                        wizard.SetBackButtonState(false);
                }

                _trimName = "MilliampTrim2";

                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    _DeviceWidget.SetValue("SetOutputTo", 20);
                    if ((_DeviceWidget.Device.ReadValue<Boolean>("Bell202HARTLoopCurrentMode")) || Device.Identity.DeviceTypeCode == 7 || Device.Identity.DeviceTypeCode == 21)
                    {
                        Device.Write("SecondarymAOutputActual", 19.998);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _trimName == "MilliampTrim2")
                {
                    // For the second output the selector values are one higher than for the first.
                    // With codes 361, 37, 38, 39, 42, 41 or 36, AnalogOutValueSecondary is 1 under
                    // HART revision 7 and 2 otherwise, and the fix value goes to DoSecondaryMAFix.
                    int index = 0;
                    if (Device.Identity.DeviceTypeCode == 361 || Device.Identity.DeviceTypeCode == 37 || Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 39 || Device.Identity.DeviceTypeCode == 42 || Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 36)
                    {

                        index = Device.Identity.UniversalHartRevision == 7 ? 1 : 2;
                        {
                            _DeviceWidget.SetValue("SetOutputTo", 20.0f);
                            var item1 = new ItemValue() { Name = "AnalogOutValueSecondary", Value = index };
                            valCollection.Add(item1);
                            item1 = new ItemValue() { Name = "DoSecondaryMAFix", Value = 20.0f };
                            valCollection.Add(item1);
                            Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                        }
                    }
                    else
                    {
                        _DeviceWidget.SetValue("SetOutputTo", 20.0f);
                        // Other codes send AnalogOutValue 2, or 1 for codes 61, 23, 70, 71, 76 and
                        // 82, together with the fix value in FixCurrentFromPrimaryMAO.
                        index = 2;
                        if (Device.Identity.DeviceTypeCode == 61 || Device.Identity.DeviceTypeCode == 23 || Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 82)
                        {
                            index = 1;
                        }
                        {
                            var item1 = new ItemValue() { Name = "AnalogOutValue", Value = index };
                            valCollection.Add(item1);
                            item1 = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = 20.0f };
                            valCollection.Add(item1);
                            Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                        }
                    }
                }
                else
                {
                    // Outside simulation and HART, MATrimmer fixes the secondary output at 20 mA,
                    // using the secondary item names.
                    SetValues(20.0f, _trimName, "SecondaryMaOutputFixed", "SecondarymAOutputActual", "FixCurrentFromSecondMAO");
                }
            }
            #endregion

            #region mATrim2OutputWidget
            // The second output's 4 mA step has no Back button handling. In simulation it writes
            // only the actual item, with 3.998, so SetOutputTo keeps the 4 seeded by
            // BeforeReadItems.
            if (_DeviceWidget.Definition.Name == "4mATrim2OutputWidget")
            {
                _trimName = "MilliampTrim2";
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    if ((_DeviceWidget.Device.ReadValue<Boolean>("Bell202HARTLoopCurrentMode")) || Device.Identity.DeviceTypeCode == 7 || Device.Identity.DeviceTypeCode == 21)
                    {
                        Device.Write("SecondarymAOutputActual", 3.998);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _trimName == "MilliampTrim2")
                {
                    // In this device group, SetOutputTo is updated in the HART path at the 4 mA
                    // step, as at the 20 mA step.
                    int index = 0;
                    if (Device.Identity.DeviceTypeCode == 361 || Device.Identity.DeviceTypeCode == 37 || Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 39 || Device.Identity.DeviceTypeCode == 42 || Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 36)
                    {
                        index = Device.Identity.UniversalHartRevision == 7 ? 1 : 2;
                        _DeviceWidget.SetValue("SetOutputTo", 4.0f);
                        var item1 = new ItemValue() { Name = "AnalogOutValueSecondary", Value = index };
                        valCollection.Add(item1);
                        item1 = new ItemValue() { Name = "DoSecondaryMAFix", Value = 4.0f };
                        valCollection.Add(item1);
                        Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("SetOutputTo", 4.0f);
                        // The index and fix item follow the same code rules as the second output's
                        // 20 mA step, with 4 as the value.
                        index = 2;
                        if (Device.Identity.DeviceTypeCode == 61 || Device.Identity.DeviceTypeCode == 23 || Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 82)
                        {
                            index = 1;
                        }
                        var item1 = new ItemValue() { Name = "AnalogOutValue", Value = index };
                        valCollection.Add(item1);
                        item1 = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = 4.0f };
                        valCollection.Add(item1);
                        Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                    }
                }
                else
                {
                    SetValues(4.0f, _trimName, "SecondaryMaOutputFixed", "SecondarymAOutputActual", "FixCurrentFromSecondMAO");
                }
            }
            #endregion

            #region mATrim3OutputWidget

            // The third output's 4 mA step. In the HART path every device type sends
            // AnalogOutValue 2, and only the name of the fix item depends on the code.
            if (_DeviceWidget.Definition.Name == "4mATrim3OutputWidget")
            {
                _trimName = "MilliampTrim3";
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    if ((_DeviceWidget.Device.ReadValue<Boolean>("Bell202HARTLoopCurrentMode")) || Device.Identity.DeviceTypeCode == 7 || Device.Identity.DeviceTypeCode == 21)
                    {
                        Device.Write("TertiaryMAOActualValue", 3.998);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _trimName == "MilliampTrim3")
                {
                    _DeviceWidget.SetValue("SetOutputTo", 4.0f);
                    {
                        int index=2;
                        {
                            var item1 = new ItemValue() { Name = "AnalogOutValue", Value = index };
                            valCollection.Add(item1);
                            // Codes 70 and 71 take the fix value on FixCurrentFromPrimaryMAO, and
                            // every other code takes it on TertiaryMAO3FixedMode. Because item1 is
                            // reassigned after the first Add, the batch holds the selector
                            // followed by the fix value.
                            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71)
                            {
                                item1 = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = 4.0f };
                            }
                            else
                            {
                                item1 = new ItemValue(){Name="TertiaryMAO3FixedMode",Value=4.0f};
                            }
                            valCollection.Add(item1);
                            Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                        }
                    }
                }
                else
                {
                    // Outside simulation and HART, MATrimmer fixes the third output at 4 mA, using
                    // the tertiary item names.
                    SetValues(4.0f, _trimName, "TertiaryMAOFixedValue", "TertiaryMAOActualValue", "TertiaryMAO3FixedMode");
                }
            }
            #endregion

            #region mATrim3OutputWidget

            // The third output's 20 mA step turns off the Back button of mATrim3Wizard when it
            // exists, then follows the same routes as the third output's 4 mA step with 20 as the
            // target.
            if (_DeviceWidget.Definition.Name == "20mATrim3OutputWidget")
            {
                IDeviceWidget mATrim3Wizard = Device.Context.GetWidget("mATrim3Wizard");
                if (mATrim3Wizard != null)
                {
                    WizardWidget wizard = mATrim3Wizard.Widget as WizardWidget;
                    if (wizard != null)
                        wizard.SetBackButtonState(false);
                }

                _trimName = "MilliampTrim3";

                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    _DeviceWidget.SetValue("SetOutputTo", 20);
                    if ((_DeviceWidget.Device.ReadValue<Boolean>("Bell202HARTLoopCurrentMode") )|| Device.Identity.DeviceTypeCode == 7 || Device.Identity.DeviceTypeCode == 21)
                    {
                        Device.Write("TertiaryMAOActualValue", 19.998);
                    }
                }
                else if (Device.IsFeatureEnabled("IsHart") && _trimName == "MilliampTrim3")
                {
                    _DeviceWidget.SetValue("SetOutputTo", 20.0f);

                    {
                        int index = 2;
                        {
                            var item1 = new ItemValue() { Name = "AnalogOutValue", Value = index };
                            valCollection.Add(item1);
                            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71)
                            {
                                item1 = new ItemValue() { Name = "FixCurrentFromPrimaryMAO", Value = 20.0f };
                            }
                            else
                            {
                                item1 = new ItemValue() { Name = "TertiaryMAO3FixedMode", Value = 20.0f };
                            }
                            valCollection.Add(item1);
                            Device.Write(new OperationContext(), valCollection, out resultCollection, out infoCollection);
                        }
                    }
                }
                else
                {
                    SetValues(20.0f, _trimName, "TertiaryMAOFixedValue", "TertiaryMAOActualValue", "TertiaryMAO3FixedMode");
                }
            }
            #endregion

            #region CommTest,Primary,Secondary, Tertiary milliamp out test
            // The comm test widgets only record which output they belong to, so that UnFix
            // releases that output when the widget is deactivated or closed. Nothing is written to
            // the device here.
            if (_DeviceWidget.Definition.Name == "CWTask520mAPrimarymAOutputActualWidget")
                _trimName = "MilliampTrim1";

            if (_DeviceWidget.Definition.Name == "CWTask520mASecodarymAOutputActualWidget")
                _trimName = "MilliampTrim2";

            if (_DeviceWidget.Definition.Name == "CWTask520mATertiarymAOutputActualWidget")
                _trimName = "MilliampTrim3";
            #endregion
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs) 
        {
            base.UserValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// Sets the Primary, secondary, Tertiary  fixed values and write it to the instrument
        /// </summary>
        /// <param name="value">The value to be fixed</param>
        public void SetValues(float value, String TrimName, String MA_OUTPUT_FIXED, String MA_OUTPUT_ACTUAL, String MA_OUTPUT_FIXCURRENT)
        {
            // _trimName is overwritten with TrimName before the map is built, so the dictionary
            // given to MATrimmer follows TrimName. The three names passed in go separately to
            // SetFixedValue. Each caller above passes names that match the map for its own output;
            // for example, the primary call passes PrimaryMaOutputFixed, PrimarymAOutputActual and
            // FixCurrentFromPrimaryMAO, the same names SetCurrentView gives for MilliampTrim1.
            _DeviceWidget.SetValue("SetOutputTo", value);
            _trimName = TrimName;
            var dictDds = SetCurrentView();
            MATrimmer trim = new MATrimmer(Device, _DeviceWidget.Context.ResourceProvider, dictDds);
            float mADAtamAOutput;
            // The float returned through mADAtamAOutput is not used.
            trim.SetFixedValue(value, MA_OUTPUT_FIXED, MA_OUTPUT_ACTUAL, MA_OUTPUT_FIXCURRENT, out mADAtamAOutput);
        }
    }
}
