/*
 * Manages the widget that fixes the primary frequency output, and releases that output when the
 * widget closes. InitializeSubscription creates the FixFrequencyOutput helper, zeroes the
 * FOSetOutputTo widget value and resets one status lamp, chosen by device type code, to False.
 * AfterSubscribe reads PresentOutputFrequency and clears IsHot on the str1 item. BeforeCloseWidget
 * then runs UnFix, which asks the helper to unfix, writes 1 to PresentOutputFrequency and sets a
 * register item and its lamp from the helper's result text. UnFix expects InitializeSubscription
 * to have run first; otherwise no helper exists.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;


namespace ProLink.DeviceUI
{
    internal class FixFrequencyOutputMediator : WidgetMediatorBase, IWidgetMediator,IDisposable
    {
        #region Property
        /// <summary>
        /// Created in InitializeSubscription and used only by UnFix; it stays null if the widget
        /// closes before subscription is set up.
        /// </summary>
        FixFrequencyOutput _fixFrequencyOutput = null;
        #endregion

        #region Constructor
        public FixFrequencyOutputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Method

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            _fixFrequencyOutput = new FixFrequencyOutput(this.Device);

            this._DeviceWidget.SetValue("FOSetOutputTo", 0);

            // Devices whose type code is not among these eight show their fixed state on the
            // 2_FrequencyOutputFixed lamp, and the listed ones use Register5588Bit0. Only the lamp
            // is reset to False here; no device write is made.
            if (this.Device.Identity.DeviceTypeCode != 0x46&&
                this.Device.Identity.DeviceTypeCode!=0x47&&
                this.Device.Identity.DeviceTypeCode != 0x48&&
                this.Device.Identity.DeviceTypeCode != 0x49&&
                this.Device.Identity.DeviceTypeCode != 0x4c&&
                this.Device.Identity.DeviceTypeCode != 0x4f &&
                this.Device.Identity.DeviceTypeCode != 0x52 &&
                this.Device.Identity.DeviceTypeCode != 0x4B)
            {
                IProLinkStatusControl Register5587Bit0StatusControl = this._DeviceWidget.GetControl("2_FrequencyOutputFixed") as IProLinkStatusControl;

                if (Register5587Bit0StatusControl != null)
                {
                    Register5587Bit0StatusControl.SetStatus("False");
                }
            }
            else
            {
                IProLinkStatusControl Register5588Bit0StatusControl = this._DeviceWidget.GetControl("Register5588Bit0") as IProLinkStatusControl;

                if (Register5588Bit0StatusControl != null)
                {
                    Register5588Bit0StatusControl.SetStatus("False");
                }
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // The returned value is not kept; the read is issued after the base subscription work
            // has finished.
            this.Device.ReadValue<int>("PresentOutputFrequency");

            DataItem str1 = this._DeviceWidget.GetItem("str1");

            if (str1 != null)
            {
                // A widget without a str1 item skips this step.
                str1.IsHot = false;
            }
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // The base close handling runs before the output is released.
            UnFix();
        }
        
        private void UnFix()
        {
            string errorInfo = string.Empty;

            // Without the helper, errorInfo keeps its initial value, so the lamp below takes the
            // failure branch.
            if (_fixFrequencyOutput != null)
            {
                _fixFrequencyOutput.UnFixFreq(out errorInfo);
            }
            
            if (this.Device.IsFeatureEnabled("IsSimulation"))
            {
                // Unlike the start-up test, this branch needs simulation and also accepts any Gen5
                // device; it updates Register5588Bit0 and returns before the
                // 2_FrequencyOutputFixed path.
                if (this.Device.IsGen5Device
                    || this.Device.Identity.DeviceTypeCode == 0x4f
                    || this.Device.Identity.DeviceTypeCode == 0x52
                    || this.Device.Identity.DeviceTypeCode==0x4B
                    || this.Device.Identity.DeviceTypeCode==0x4C)
                {
                    this.Device.Write("PresentOutputFrequency",1);

                    IProLinkStatusControl Register5588Bit0StatusControl = this._DeviceWidget.GetControl("Register5588Bit0") as IProLinkStatusControl;
                    if (Register5588Bit0StatusControl != null)
                    {
                        // Success clears the register item to 0 and shows "True"; any other text
                        // writes 1 and shows "False". The register write is skipped when the lamp
                        // control is missing.
                        if (errorInfo == "Sucess")
                        {
                            this.Device.Write("Register5588Bit0",0);
                            Register5588Bit0StatusControl.SetStatus("True");
                        }
                        else
                        {
                            this.Device.Write("Register5588Bit0", 1);
                            Register5588Bit0StatusControl.SetStatus("False");
                        }
                    }

                    return;
                }
            }

            // Reached outside simulation, or in simulation for devices not matched above; the same
            // success test then drives 2_FrequencyOutputFixed.
            this.Device.Write("PresentOutputFrequency", 1);
            IProLinkStatusControl Register5587Bit0_StatusControl = this._DeviceWidget.GetControl("2_FrequencyOutputFixed") as IProLinkStatusControl;
            if (Register5587Bit0_StatusControl != null)
            {
                if (errorInfo == "Sucess")
                {
                    this.Device.Write("2_FrequencyOutputFixed",0);
                    Register5587Bit0_StatusControl.SetStatus("True");
                }
                else
                {
                    this.Device.Write("2_FrequencyOutputFixed", 1);
                    Register5587Bit0_StatusControl.SetStatus("False");

                }
            }

            
        }
        #endregion
    }
}
