/*
 * Runs the zero-calibration step of two wizards: MVFieldReferencePointWizard for the
 * Step3ZeroCalibrationMVReferencePointWidget, and MeterVerificationBaselineWizard for any other
 * widget. On Next, Before_CalibrationPerform checks the FieldBaselineAlertCheck group, drive gain
 * over-range and mass flow, and writes any blocking reasons into CalPerformStaus. The result then
 * either enables PerformAutoZeroCalibration or disables it and records an error. OnBack sets
 * dontLoad when the status already shows CalibrationSuccess. The next BeforeReadItems then only
 * restores the wizard buttons and leaves the status untouched.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ItemCollection = ProLink.Core.ItemCollection;

namespace ProLink.DeviceUI
{
    public class ZeroCalibrationBaselinMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set by OnBack when the status reads CalibrationSuccess and cleared there otherwise.
        /// While set, BeforeReadItems skips the status reset.
        /// </summary>
        bool dontLoad;
        /// <summary>
        /// Set by OnNext when the pre-check fails. It makes BeforeReadItems show
        /// CalibrationStatusNone instead of ready.
        /// </summary>
        bool calibrationerrorStatus = false;
        public bool calibrationStoppedManually;

        public ZeroCalibrationBaselinMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
           
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            
        }


        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            IDeviceWidget existMVBaselineWid = null;
            // Keeps a completed calibration: the wizard buttons are set as after success and the
            // method returns before the status control is touched, so going back to this step does
            // not reset it.
            if (dontLoad)
            {
                if (_DeviceWidget.Name == "Step3ZeroCalibrationMVReferencePointWidget")
                {
                    existMVBaselineWid = Device.Context.GetWidget("MVFieldReferencePointWizard");
                }
                else
                {
                    existMVBaselineWid = Device.Context.GetWidget("MeterVerificationBaselineWizard");
                }
                if (existMVBaselineWid != null)
                {
                    //After cal is done Need to enable nextbtn
                    WizardWidget wizard = existMVBaselineWid.Widget as WizardWidget;
                    if (wizard != null)
                    {
                        wizard.SetButtonState(true,true , false);
                        wizard.SetButtonVisibility(true, true, false, true);
                    }
                }
                return;
            }

            IProLinkStatusControl calibtatusHyperLink = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
            if (calibtatusHyperLink != null)
            {
                // After a failed pre-check the link shows no status. Otherwise it shows ready to
                // run.
                if (calibrationerrorStatus)
                {
                    calibtatusHyperLink.SetStatus("CalibrationStatusNone");
                }
                else
                {
                    calibtatusHyperLink.SetStatus("CalibrationReadytoRun");
                }
            }
        }

        /// <summary>
        /// Returns false when the alert group is missing, when any group item reads true, or when
        /// drive gain over-range is set. A non-zero mass flow only adds a message and still returns
        /// true. For example, no alerts, no over-range and a mass flow of 0.5 give true, with the
        /// MassFlowRateNonZero text shown.
        /// </summary>
        bool Before_CalibrationPerform()
        {
            Group group = Device.GetGroup("FieldBaselineAlertCheck");
            if (group == null)
            {
                return false;
            }

            //Check CMF alert exists before perform PerformAutoZeroCalibration
            ItemCollection icCMFAlert = new ItemCollection();

            // Builds one read item per group entry and reads them all in a single Device.Read.
            // Each true result adds its resource label on its own line.
            foreach (GroupItemName itemName in group.ItemList)
            {
                Item it = new Item(itemName.Name);
                icCMFAlert.Add(it);
            }

            ItemValueResultCollection ivCMFAlert;
            DiagnosticInfoCollection diaCMFAlert;

            Device.Read(new OperationContext(), icCMFAlert, out ivCMFAlert, out diaCMFAlert);

            bool massFlowChecked = false;
            bool normal = true;

            StringBuilder sb = new StringBuilder();
            foreach (ItemValueResult iv in ivCMFAlert)
            {
                // Any value that converts to true counts as an active alert and makes the check
                // fail.
                if (Convert.ToBoolean(iv.Value))
                {
                    normal = false;
                    NDDADataItemDefinition nddaDef = Device.NDDADeviceConfiguration.GetDataItemTag(iv.Name);
                    sb.Append(Device.ResourceProvider.GetString(nddaDef.Label));                    
                    sb.Append("\r\n"); 
                }
            }

            bool is102Saturated = Device.ReadValue<bool>("5_DriveGainOverrange");
            if (is102Saturated)
            {
                sb.Append("\r\n");
                sb.Append(Device.ResourceProvider.GetString("A102Saturated"));
            }

            if (Device.ReadValue<double>("MassFlowRate") != 0)
            {
                sb.Append("\r\n");
                sb.Append(Device.ResourceProvider.GetString("MassFlowRateNonZero"));
                massFlowChecked = true;
            }

            // The message is written when any condition was found, mass flow alone included. If
            // none was found, the text stays as OnNext cleared it.
            if ((!normal) || (massFlowChecked) || (is102Saturated ))
            {
                IProLinkControl calPerformStaus = _DeviceWidget.GetControl("CalPerformStaus");
                if (calPerformStaus != null)
                {
                    ((TextBlock)(calPerformStaus as ProLinkStaticTextBlock)).Text = Device.ResourceProvider.GetString("FollowingAlertsToClear")
                                            + "\n" + sb.ToString();
                }
            }

            if ((!normal) || (is102Saturated))
            {
                return false;
            }            

            return true;
        }

        /// <summary>
        /// Uses the same device gate as CalibrationStatusMediator. Secure mode disables DoCal and
        /// shows CalibrationNotPermitted; without it the button is enabled and the note hidden.
        /// Nothing changes unless DoCal is a ProLinkButton and the note is a static text block.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            if (Device.IsGen5Device ||
                Device.Identity.DeviceTypeCode == CalibrationStatusMediator.Mvd9740DeviceType ||
                Device.Identity.DeviceTypeCode == CalibrationStatusMediator.DeviceTypeCode76 ||
                Device.Identity.DeviceTypeCode == CalibrationStatusMediator.DeviceTypeCode79 ||
                Device.Identity.DeviceTypeCode == CalibrationStatusMediator.DeviceTypeCode82)
            {
                IProLinkControl calibtatusHyperLink = _DeviceWidget.GetControl("DoCal");
                IProLinkControl notpermitted = _DeviceWidget.GetControl("CalibrationNotPermitted");

                if (calibtatusHyperLink != null && notpermitted != null)
                {
                    ProLinkButton btn = calibtatusHyperLink as ProLinkButton;
                    ProLinkStaticTextBlock warningTxt = notpermitted as ProLinkStaticTextBlock;

                    if (btn != null && warningTxt != null)
                    {
                        if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                        {
                            _DeviceWidget.DisableControl(btn);
                            _DeviceWidget.ShowControl(warningTxt);
                        }
                        else
                        {
                            _DeviceWidget.EnableControl(btn);
                            _DeviceWidget.HideControl(warningTxt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the status control's current state name with CalibrationSuccess. If the control
        /// is absent, dontLoad keeps its previous value.
        /// </summary>
        public override void OnBack()
        {
            base.OnBack();

            IProLinkStatusControl calibrationStatus = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;

            if (calibrationStatus != null)
            {
                ProlinkImageHyperlinkData calibStatusControl = calibrationStatus as ProlinkImageHyperlinkData;
                if (calibStatusControl != null && calibStatusControl.CurrentStateDefinition != null && calibStatusControl.CurrentStateDefinition.ToString() == "CalibrationSuccess")
                {
                    dontLoad = true;
                    return;
                }
                dontLoad = false;
            }
        }

        public override void OnNext()
        {
            base.OnNext();

            IDeviceWidget existMVBaselineWid=null;
            if (_DeviceWidget != null && _DeviceWidget.Name != null && _DeviceWidget.Name == "Step3ZeroCalibrationMVReferencePointWidget")
            {
                existMVBaselineWid = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else 
            {
                existMVBaselineWid = Device.Context.GetWidget("MeterVerificationBaselineWizard");           
            }
            // An update rate of exactly 100 is saved in Device.SpecialMode and the rate is
            // rewritten as 20 before the checks. Any other rate is left as it is.
            int currentValue = 0;
            currentValue = Device.ReadValue<int>("DSPBasicCalcUpdateRate");
            if (currentValue.ToString() == "100")
            {
                Device.SpecialMode = currentValue;
                Device.Write("DSPBasicCalcUpdateRate", 20);
                
            }

            bool normal = false;
            
            //Cleanup status text
            IProLinkControl calPerformStatus = _DeviceWidget.GetControl("CalPerformStaus");
            if (calPerformStatus != null)
            {
                ((TextBlock)(calPerformStatus as ProLinkStaticTextBlock)).Text = string.Empty;
            }


            // Runs after the status text is cleared, so CalPerformStaus shows only this run's
            // blocking reasons.
            normal = Before_CalibrationPerform();

            // If the wizard is not found, the check result is not applied: neither the error flag
            // nor the calibration control changes.
            if (existMVBaselineWid != null)
            {                             
                WizardWidget wizard = existMVBaselineWid.Widget as WizardWidget;
                if (wizard != null)
                {
                    IProLinkControl control = _DeviceWidget.GetControl("PerformAutoZeroCalibration");                    
                    // Failure disables PerformAutoZeroCalibration and records the error for
                    // BeforeReadItems. Success enables it and clears the error.
                    if (!normal)
                    {
                        calibrationerrorStatus = true;                        
                        wizard.SetButtonStateAll(true, false, false, false);
                        _DeviceWidget.DisableControl(control);                        
                    }
                    else
                    {
                        //disable the nextbtn untill cal is done
                        _DeviceWidget.Device.IsNextButtonDisable = true;
                        // IsNextButtonDisable is true only for this SetButtonStateAll call and is
                        // set back to false right after it.
                        wizard.SetButtonStateAll(true, true, false, true);
                        _DeviceWidget.Device.IsNextButtonDisable = false;
                        calibrationerrorStatus = false;
                        _DeviceWidget.EnableControl(control);
                    }

                }
            }
        }
    }
}
