/*
 * After each read, checks the SMVMeterParamsZero item on the
 * Step2EnterOrverifyReferencePointWidget widget and publishes one of two states. It then sets the
 * MVFieldReferencePointWizard buttons so that Next is enabled only when that flag is false. The
 * flag lives in a field, so when the other widget, its item or its value is missing, the previous
 * result is reused. Back is enabled and Finish disabled in both cases.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Class FirmWareChecks4200.
    /// </summary>
    public class FirmWareChecks4200 : WidgetMediatorBase
    {
        /// <summary>
        /// Starts false, so until a value is found the non-zero state is published and Next is
        /// enabled.
        /// </summary>
        private bool IsCalibrationFactorsZero;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmWareChecks4200" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public FirmWareChecks4200(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition) { }

        /// <summary>
        /// Handler after read items
        /// </summary>
        /// <param name="source">Source of Event</param>
        /// <param name="eventArgs">Event Arguments</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            
            IDeviceWidget mVFieldReferencePointWidget = Device.Context.GetWidget("Step2EnterOrverifyReferencePointWidget");
            if (mVFieldReferencePointWidget != null)
            {
                var SMVMeterParamsZeroItemDefinitionItem = mVFieldReferencePointWidget.GetItem("SMVMeterParamsZero");
                if (SMVMeterParamsZeroItemDefinitionItem != null && SMVMeterParamsZeroItemDefinitionItem.Value != null)
                {
                  
                    IsCalibrationFactorsZero = Convert.ToBoolean(SMVMeterParamsZeroItemDefinitionItem.Value);
                }
            }
            if (IsCalibrationFactorsZero)
            {
                _DeviceWidget.PublishState("OnlineWithSMVParamsZero");
                EnableDisableWizardButtons(true, false, false);
            }
            else
            {
                _DeviceWidget.PublishState("OnlineWithSMVParamsNonZero");
                EnableDisableWizardButtons(true, true, false);
            }
        }

        /// <summary>
        /// Looks up the wizard by name on each call and does nothing if it is absent or its widget
        /// is not a WizardWidget.
        /// </summary>
        public void EnableDisableWizardButtons(bool backBtn, bool nextBtn, bool finishBtn)
        {
            IDeviceWidget mVFieldReferencePointWizard = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (mVFieldReferencePointWizard != null)
            {
                WizardWidget wizardWidget = mVFieldReferencePointWizard.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    wizardWidget.SetButtonState(backBtn, nextBtn, finishBtn);
                }
            }
        }
    }
}
