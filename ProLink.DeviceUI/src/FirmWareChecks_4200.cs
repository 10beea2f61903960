/*
 * After each read, chooses the published state and the wizard buttons from the SMVMeterParamsZero
 * flag held by the Step2EnterOrverifyReferencePointWidget widget. AfterReadItems stores the flag,
 * publishes a matching state and calls EnableDisableWizardButtons. That method passes the three
 * flags to the MVFieldReferencePointWizard widget.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using System;
using System.Windows.Forms;

namespace ProLink.DeviceUI
{
    public class FirmWareChecks_4200 : WidgetMediatorBase
    {
        /// <summary>
        /// Keeps its last value between reads. If the Step2 widget or its flag is missing or empty,
        /// the previous result decides the outcome, and the field starts as false.
        /// </summary>
        bool IsCalibrationFactorsZero = false;
        public FirmWareChecks_4200(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            var Step2WidgetMediator = Device.Context.GetWidget("Step2EnterOrverifyReferencePointWidget");
            if (Step2WidgetMediator != null)
            {
                var MeterFactorsZeroItem = Step2WidgetMediator.GetItem("SMVMeterParamsZero");
                if (MeterFactorsZeroItem != null && MeterFactorsZeroItem.Value != null)
                {
                    IsCalibrationFactorsZero = Convert.ToBoolean(MeterFactorsZeroItem.Value);
                }
            }
            // With zero parameters, the state is "OnlineWithSMVParamsZero" and only back is
            // enabled. Otherwise the state is "OnlineWithSMVParamsNonZero" and back and next are
            // enabled. Finish is passed false in both cases.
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
        //BackBtn always display  while rigning the wizard that why parameter given as true always we are going to back button too
        public void EnableDisableWizardButtons(bool BackBtn, bool NextBtn, bool FinishBtn)
        {
            // Nothing happens if that widget is not found or does not hold a WizardWidget.
            var Step1WidgetMediator = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (Step1WidgetMediator != null)
            {
                if (Step1WidgetMediator.Widget is WizardWidget wizardWidget)
                    wizardWidget.SetButtonState(BackBtn, NextBtn, FinishBtn);
            }
        }
    }
}
