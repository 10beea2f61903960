/*
 * Keeps the device's ActualCompensationMode consistent with its desired compensation, temperature
 * mode, process fluid and pressure mode. It also keeps the SuperHeatThreshold value and its
 * SuperHeatTempUnits unit linked in the UI. SetValueToRead works out and writes the mode; it runs
 * at subscription start, after subscribing, after every read and on every device value change, but
 * only when the IsHart feature is off. A user edit that makes either superheat item hot makes the
 * other hot too and paints the unit yellow, while clearing it paints white. SetButtonState adjusts
 * a wizard's buttons at subscription start.
 */
using System;
using Unity;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    internal class MassCompensationConfigurationMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor

        public MassCompensationConfigurationMediator(string name, 
            IDeviceWidget dataConfiguration, 
            WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region Methods

        #region Overriden Methods

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // On non-HART devices, every device value change triggers a fresh read of the five
            // inputs and possibly another write.
            if (this.Device.IsFeatureEnabled("IsHart") == false)
            {
                this.SetValueToRead();
            }
            // A unit change coming from the device always repaints white. A threshold change does
            // so only when it is not hot, so a pending user edit keeps its yellow highlight.
            if (eventArgs.Item.Name == "SuperHeatTempUnits" || (eventArgs.Item.Name == "SuperHeatThreshold" && eventArgs.Item.IsHot == false))
            {
                MakeControlHot("SuperHeatThreshold", eventArgs.Item, "#FFFFFF");
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A null item or a null name skips all handling.
            if (eventArgs.Item?.Name != null)
            {
                switch (eventArgs.Item.Name)
                {
                    // Becoming hot makes the threshold hot as well; clearing the unit clears the
                    // threshold, so the pair's hot states always change together.
                    case "SuperHeatTempUnits":
                        if (eventArgs.Item.IsHot)
                        {
                            this._DeviceWidget.SetHotItem("SuperHeatThreshold");
                            MakeControlHot("SuperHeatThreshold", eventArgs.Item, "#FFFF00");
                        }
                        else
                        {
                            this._DeviceWidget.ClearHotItem("SuperHeatThreshold");
                            MakeControlHot("SuperHeatThreshold", eventArgs.Item, "#FFFFFF");
                        }
                        break;
                    // This mirrors the unit case, with the unit as the partner item; the painted
                    // control is SuperHeatThreshold in both cases.
                    case "SuperHeatThreshold":
                        if (eventArgs.Item.IsHot)
                        {
                            this._DeviceWidget.SetHotItem("SuperHeatTempUnits");
                            MakeControlHot("SuperHeatThreshold", eventArgs.Item, "#FFFF00");
                        }
                        else
                        {
                            this._DeviceWidget.ClearHotItem("SuperHeatTempUnits");
                            MakeControlHot("SuperHeatThreshold", eventArgs.Item, "#FFFFFF");
                        }
                        break;
                }
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (this.Device.IsFeatureEnabled("IsHart") == false)
            {
                this.SetValueToRead();
            }
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            if (this.Device.IsFeatureEnabled("IsHart") == false)
            {
                this.SetValueToRead();
            }
            // The wizard buttons are set here only, regardless of whether the device is HART.
            SetButtonState();
        }

        /// <summary>
        /// This override does not call the base method; it only recomputes the mode on non-HART
        /// devices.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (this.Device.IsFeatureEnabled("IsHart") == false)
            {
                this.SetValueToRead();
            }
        }

        #endregion

        #region User Defined Methods

        /// <summary>
        /// Reads five device values and writes ActualCompensationMode according to
        /// DesiredCompensation. Some combinations write nothing and leave the previous mode: for
        /// example, desired 0 with a process fluid of 3, or any desired value outside 0 to 3.
        /// </summary>
        public void SetValueToRead()
        {
            int thermoCoupleEnum = this.Device.ReadValue<int>("TemperatureMode");
            int processFluidEnum = this.Device.ReadValue<int>("ProcessFluidmv");
            int desiredCompensationEnum = this.Device.ReadValue<int>("DesiredCompensation"); //density,  density + temp, density + pres, dens + temp + pres
            int pressureModeEnum = this.Device.ReadValue<int>("PressureMode");
            int externalPresSource = this.Device.ReadValue<int>("ExternalPressureSource");
            int actualCompn;
            switch (desiredCompensationEnum)
            {
                // Density only: writes 0 when the process fluid is 0, 1 or 2.
                case 0:
                    if (processFluidEnum == 0 || processFluidEnum == 1 ||
                        processFluidEnum == 2)
                    {
                        this.Device.Write("ActualCompensationMode", 0);
                    }
                    break;
                // Without an RTD this behaves like desired 0; any other temperature mode gives
                // temperature compensation.
                case 1:
                    if (thermoCoupleEnum == (int)TemperatureMode.Without_RTD)
                    {
                        if (processFluidEnum == 0 || processFluidEnum == 1 ||
                             processFluidEnum == 2)
                        {
                            this.Device.Write("ActualCompensationMode", 0);
                        }
                    }
                    else
                    {
                        // For example, process fluid 1 gives 0, while fluid 0 or 2 gives 1.
                        actualCompn = (processFluidEnum == 1) ? 0
                            : 1;
                        this.Device.Write("ActualCompensationMode", actualCompn);
                    }
                    break;
                // Pressure mode 0 behaves like desired 0. Pressure modes 1 and 2 give 2, unless
                // the process fluid is 0 or 1, which gives 0. Any other pressure mode writes
                // nothing.
                case 2:
                    if (pressureModeEnum == 0)
                    {
                        if (processFluidEnum == 0 || processFluidEnum == 1 ||
                             processFluidEnum == 2)
                        {
                            this.Device.Write("ActualCompensationMode", 0);
                        }
                    }
                    else if (pressureModeEnum == 1 || pressureModeEnum == 2)
                    {
                        actualCompn = (processFluidEnum == 0 || processFluidEnum == 1) ? 0
                            : 2;
                        this.Device.Write("ActualCompensationMode", actualCompn);
                    }
                    break;
                case 3:
                    // Without an RTD this follows the desired 2 rules. With_RTD and pressure mode
                    // 0 follows the desired 1 rules. Any other temperature mode writes nothing.
                    if (thermoCoupleEnum == (int)TemperatureMode.Without_RTD)
                    {
                        if (pressureModeEnum == 0)
                        {
                            if (processFluidEnum == 0 || processFluidEnum == 1 ||
                                processFluidEnum == 2)
                            {
                                this.Device.Write("ActualCompensationMode", 0);
                            }
                        }
                        else if (pressureModeEnum == 1 || pressureModeEnum == 2)
                        {
                            actualCompn = (processFluidEnum == 0 || processFluidEnum == 1) ? 0 : 2;
                            this.Device.Write("ActualCompensationMode", actualCompn);
                        }
                    }
                    else if (thermoCoupleEnum == (int)TemperatureMode.With_RTD)
                    {
                        if (pressureModeEnum == 0)
                        {
                            actualCompn = (processFluidEnum == 1) ? 0
                                : 1;
                            this.Device.Write("ActualCompensationMode", actualCompn);
                        }
                        else if (pressureModeEnum == 1 || pressureModeEnum == 2)
                        {
                            // With an RTD and pressure mode 1 or 2, fluid 1 gives 0 and fluid 0
                            // gives 1. Any other fluid, for example 2, gives 3, the mode value 3
                            // that HideShowThermoCoupleGroup checks for.
                            if (processFluidEnum == 1)
                            {
                                this.Device.Write("ActualCompensationMode", 0);
                            }
                            else if (processFluidEnum == 0)
                            {
                                this.Device.Write("ActualCompensationMode", 1);
                            }
                            else
                            {
                                this.Device.Write("ActualCompensationMode", 3);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows TemperatureSensorFailureMode when the mode is 3, or when the mode is 1 and the
        /// temperature mode is With_RTD; in every other case it hides it.
        /// </summary>
        public void HideShowThermoCoupleGroup()
        {
            int thermoCoupleEnum = this.Device.ReadValue<int>("TemperatureMode");
            int actualCompn = this.Device.ReadValue<int>("ActualCompensationMode");
            if ((thermoCoupleEnum == (int)TemperatureMode.With_RTD && actualCompn == 1) || actualCompn == 3)
            {
                this._DeviceWidget.ShowItem("TemperatureSensorFailureMode");
            }
            else
            {
                this._DeviceWidget.HideItem("TemperatureSensorFailureMode");
            }
        }

        /// <summary>
        /// Changes the buttons only when the context holds a Task3MassCompensationWizard widget
        /// that is a WizardWidget and this widget's label contains Task3MassCompensationLabel;
        /// otherwise it does nothing.
        /// </summary>
        public void SetButtonState()
        {
            IDeviceWidget trackModeEditor;
            trackModeEditor = this.Device.Context.GetWidget("Task3MassCompensationWizard");
            if (trackModeEditor != null)
            {
                var wizard = trackModeEditor.Widget as WizardWidget;
                if (wizard != null)
                {
                    if (this._DeviceWidget.Definition != null)
                    {
                        if (this._DeviceWidget.Definition.Label.Contains("Task3MassCompensationLabel"))
                        {
                            wizard.SetButtonState(true, false, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The unit text is taken from SuperHeatTempUnits when the changed item is the threshold,
        /// and otherwise from the changed item itself. Only an EnumDataItem can supply it.
        /// </summary>
        private void MakeControlHot(string textCntrlName, DataItem eventArgs, string backgroundColor)
        {
            bool isHartScreen = false;
            ProLink.Core.Client.EnumDataItem dataItem = null;
            if (eventArgs.Name == "SuperHeatThreshold")
            {
                var item = this._DeviceWidget.GetItem("SuperHeatTempUnits");
                if (item != null)
                {
                    dataItem = item as ProLink.Core.Client.EnumDataItem;
                }
            }
            else
            {
                dataItem = eventArgs as ProLink.Core.Client.EnumDataItem;
            }
            var textControl = this._DeviceWidget.GetControl(textCntrlName) as TextControl;
            // When the item is hot, the unit is painted with the current enum text, but only while
            // the text control's item does not report BadDeviceFailedCommunications.
            if (eventArgs.IsHot)
            {
                if (textControl != null && dataItem != null && textControl.DataItem != null && textControl.DataItem.Status != IOStatus.BadDeviceFailedCommunications)
                {
                    textControl.SetUnitBackGround(dataItem.CurrentEnumDataValue.Text, backgroundColor);
                }
            }
            else
            {
                // For a non-HART device, painting requires a named current enum value and working
                // communications. For a HART device, it only requires non-null Text.
                if (this.Device.IsFeatureEnabled("IsHart") == false)
                {
                    if (textControl != null && dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Name != null)
                    {
                        if (textControl.DataItem.Status != IOStatus.BadDeviceFailedCommunications)
                        {
                            textControl.SetUnitBackGround(dataItem.Text, backgroundColor);
                        }
                    }
                }
                else
                {
                    isHartScreen = true;
                    if (textControl != null && dataItem != null && dataItem.Text != null)
                    {
                        textControl.SetUnitBackGround(dataItem.Text, backgroundColor);
                    }
                }
                if (textControl != null)
                {
                    // The threshold item is reset to not hot with Good status on HART only for a
                    // white repaint, and on non-HART whenever communications have not failed.
                    if ((isHartScreen && backgroundColor == "#FFFFFF") || (isHartScreen == false &&
                        textControl.DataItem.Status != IOStatus.BadDeviceFailedCommunications))
                    {
                        DataItem item = this._DeviceWidget.GetItem(textCntrlName);
                        if (item != null)
                        {
                            item.IsHot = false;
                            item.Status = IOStatus.Good;
                        }
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
