/*
 * Mediator for the secondary frequency output widget, paired with SecondaryFixFrequencyOutput.
 * InitializeSubscription creates that helper, zeroes SecondaryFOSetOutputTo and resets the
 * Register5590Bit2 lamp to False. AfterSubscribe reads PresentOutput2Frequency and clears IsHot on
 * str1. When the widget closes, UnFix releases the fixed output through the helper, writes 1 to
 * PresentOutput2Frequency, and sets Register5590Bit2 and its lamp from the helper's result text.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;


namespace ProLink.DeviceUI
{
    internal class SecondaryFixFrequencyOutputMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Property
        /// <summary>
        /// Stays null until InitializeSubscription runs; UnFix checks for that.
        /// </summary>
        SecondaryFixFrequencyOutput _fixFrequencyOutput = null;
        #endregion

        #region Constructor
        public SecondaryFixFrequencyOutputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Method

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            _fixFrequencyOutput = new SecondaryFixFrequencyOutput(this.Device);

            this._DeviceWidget.SetValue("SecondaryFOSetOutputTo", 0);

            // Unlike the primary mediator, one lamp is used for every device type.
            IProLinkStatusControl Register5590Bit2StatusControl = this._DeviceWidget.GetControl("Register5590Bit2") as IProLinkStatusControl;
            if (Register5590Bit2StatusControl != null)
            {
                Register5590Bit2StatusControl.SetStatus("False");
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Reads the current secondary frequency once the base subscription is in place; the
            // returned value is not used here.
            this.Device.ReadValue<int>("PresentOutput2Frequency");

            DataItem str1 = this._DeviceWidget.GetItem("str1");

            if (str1 != null)
            {
                str1.IsHot = false;
            }
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // Release happens after the base close handling, on every close.
            UnFix();
        }
        
        private void UnFix()
        {
            string errorInfo = string.Empty;

            if (_fixFrequencyOutput != null)
            {
                // UnFixFreq catches its own exceptions, so errorInfo comes back as "Sucess" or
                // "Fail" when the helper exists; without the helper it keeps its initial value and
                // counts as failure.
                _fixFrequencyOutput.UnFixFreq(out errorInfo);
            }
            
            if (this.Device.IsFeatureEnabled("IsSimulation"))
            {
                // Simulated Gen5 devices and four listed type codes take this branch; its writes
                // match the path below, and it returns before repeating them.
                if (this.Device.IsGen5Device
                    || this.Device.Identity.DeviceTypeCode == 0x4f
                    || this.Device.Identity.DeviceTypeCode == 0x52
                    || this.Device.Identity.DeviceTypeCode == 0x4B
                    || this.Device.Identity.DeviceTypeCode == 0x4C)
                {
                    this.Device.Write("PresentOutput2Frequency", 1);

                    IProLinkStatusControl Register5590Bit2StatusControl = this._DeviceWidget.GetControl("Register5590Bit2") as IProLinkStatusControl;
                    if (Register5590Bit2StatusControl != null)
                    {
                        // Success from the helper writes 0 to Register5590Bit2 and shows "True";
                        // otherwise 1 is written and "False" shown. No register write happens if
                        // the lamp control is missing.
                        if (errorInfo == "Sucess")
                        {
                            this.Device.Write("Register5590Bit2", 0);
                            Register5590Bit2StatusControl.SetStatus("True");
                        }
                        else
                        {
                            this.Device.Write("Register5590Bit2", 1);
                            Register5590Bit2StatusControl.SetStatus("False");
                        }
                    }

                    return;
                }
            }

            this.Device.Write("PresentOutput2Frequency", 1);
            // Outside the early-return case the lamp and the write both use
            // Register5590Bit2.
            IProLinkStatusControl Register5590Bit2_StatusControl = this._DeviceWidget.GetControl("Register5590Bit2") as IProLinkStatusControl;
            if (Register5590Bit2_StatusControl != null)
            {
                if (errorInfo == "Sucess")
                {
                    this.Device.Write("Register5590Bit2", 0);
                    Register5590Bit2_StatusControl.SetStatus("True");
                }
                else
                {
                    this.Device.Write("Register5590Bit2", 1);
                    Register5590Bit2_StatusControl.SetStatus("False");

                }
            }


        }
        #endregion
    }
}
