/*
 * Drives a single-point baseline wizard step by setting which controls are visible and by starting
 * a meter verification operation. On subscription it hides the out-of-range message and sets the
 * IsFieldBaseLineCompleted item to 0. After each device read it restores the idle layout and hides
 * both save links, and moving Next hides the advanced-settings expanders. The completion item is
 * the state these methods share with UserValueChanged, which rereads it on every user change. When
 * the item equals 1, UserValueChanged waits and then runs the operation chosen by the widget name.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using NLog;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;
using ProLink.Core;
using GALRAVIO.Device;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Single-point baseline step: hides advanced and save controls, then starts the normal meter
    /// verification run once the baseline is flagged complete.
    /// </summary>
    public class FieldBaselineSinglePointBaselineMediator : WidgetMediatorBase
    {
        #region Constructor
        /// <summary>
        /// Passes its arguments straight to the base; all behavior of this step lives in the
        /// overrides.
        /// </summary>
        public FieldBaselineSinglePointBaselineMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        #endregion

        #region Overriden Methods
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkControl cntrl1 = _DeviceWidget.GetControl("OutOfRangeMessage");
            if(cntrl1 != null)
            {
                // A control with this name but of another type is left as it is; every lookup in
                // this class uses the same as-cast pattern.
                ProLinkStaticTextBlock textboxcheck = cntrl1 as ProLinkStaticTextBlock;
                if(textboxcheck != null)
                {
                    textboxcheck.Visible = false;
                }
            }
            // Resets the completion flag on entry, so a completion left over from an earlier run
            // cannot trigger the run in UserValueChanged.
            _DeviceWidget.SetValue("IsFieldBaseLineCompleted", 0);
        }

        public override void OnNext()
        {
            base.OnNext();
            // Both advanced-settings containers are hidden when leaving the step, and either one
            // may be missing or of another type without error.
            IProLinkControl groupExpander = _DeviceWidget.GetControl("AdvancedSettingsShowFactoryValues");
            if (groupExpander != null)
            {
                ProLinkGroupExpander ex = groupExpander as ProLinkGroupExpander;
                if (ex != null)
                {
                    ex.Visible = false;
                }
            }
            IProLinkControl expan = _DeviceWidget.GetControl("AdvancedSettings_Exp");
            if (expan != null)
            {
                ExpanderLayout expandercheck = expan as ExpanderLayout;
                if (expandercheck != null)
                {
                    expandercheck.Visible = false;
                }
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The idle layout is restored first and the two save links are hidden after it, on
            // every read, so visibility changed between reads is reset each time items are read.
            ShowHideControls();
            ProlinkImageHyperlinkData cntrl = _DeviceWidget.GetControl("DataSaveControl") as ProlinkImageHyperlinkData;
            if (cntrl != null)
            {
                cntrl.Visible = false;
            }
            ProlinkImageHyperlinkData smvSavecntrl = _DeviceWidget.GetControl("DataSMVSaveControl") as ProlinkImageHyperlinkData;
            if (smvSavecntrl != null)
            {
                smvSavecntrl.Visible = false;
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Puts the step back in its idle layout: Run is shown, Abort and progress are hidden.
        /// </summary>
        private void ShowHideControls()
        {
            _DeviceWidget.HideGroup("AirXmtrData");
            _DeviceWidget.HideItem("SetAlgorithmState");
            _DeviceWidget.HideItem("SetMVAlgorithmState");

            // Factory values start collapsed, so Show is offered and Hide is not; Run is offered
            // and Abort is not.
            HideShowButtons("HideFactoryValues", false);
            HideShowButtons("ShowFactoryValues", true);
            HideShowButtons("RunMeterVerificationBaseline", true);
            HideShowButtons("AbortMeterVerificationBaseline", false);

            IProLinkControl hideFactoryValues = _DeviceWidget.GetControl("HideFactoryValues");
            if (hideFactoryValues != null)
            {
                ProLinkButton hideFactoryValuescheck = hideFactoryValues as ProLinkButton;
                if (hideFactoryValuescheck != null)
                {
                    hideFactoryValuescheck.Visible = false;
                }
            }

            // This control gates the three label resets below: the labels are hidden whenever a
            // control of this name exists, even if it is not a ProLinkProgressBar.
            IProLinkControl singlePointProgress = _DeviceWidget.GetControl("MVSinglePointBaselineProgress");
            if (singlePointProgress == null)
            {
                // Without the progress bar control, the three labels below stay in whatever state
                // they were in.
                return;
            }
            ProLinkProgressBar singlePointProgresscheck = singlePointProgress as ProLinkProgressBar;
            if (singlePointProgresscheck != null)
            {
                singlePointProgresscheck.Visible = false;
            }

            HideShowLabelControls("BaselineProgressStatus", false);
            // SetAlgorithmState is hidden twice in this method, once as a data item through
            // HideItem and once here as a label control.
            HideShowLabelControls("SetAlgorithmState", false);
            HideShowLabelControls("BaselineAbortMessage", false);
        }

        /// <summary>
        /// Shows or hides a label through the widget's ShowControl and HideControl, unlike
        /// HideShowButtons, which sets Visible on the button directly; a missing control or one
        /// that is not a LabelControl is ignored.
        /// </summary>
        private void HideShowLabelControls(string name, bool status)
        {
            IProLinkControl labelControl = _DeviceWidget.GetControl(name);
            if (labelControl == null)
            {
                return;
            }
            LabelControl labelControlPass = labelControl as LabelControl;
            if (labelControlPass !=  null)
            {
                if(status)
                {
                    _DeviceWidget.ShowControl(labelControlPass);
                }
                else
                {
                    _DeviceWidget.HideControl(labelControlPass);
                }
            }
        }
        /// <summary>
        /// status maps straight to Visible, so true shows the button and false hides it; a missing
        /// control or one that is not a ProLinkButton is ignored.
        /// </summary>
        private void HideShowButtons(string name, bool status)
        {
            IProLinkControl button = _DeviceWidget.GetControl(name);
            if (button != null)
            {
                ProLinkButton backButton = button as ProLinkButton;
                if (backButton != null)
                {
                    if (status)
                    {
                        backButton.Visible = true;
                    }
                    else
                    {
                        backButton.Visible = false;
                    }
                }
            }
        }
        #endregion

        #region New Methods
        /// <summary>
        /// Adds nothing beyond the base navigation.
        /// </summary>
        public override void OnBack()
        {
            base.OnBack();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Runs on every user value change; only a completion value of 1 starts an operation.
        /// </summary>
        public override async void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // The item is reread on each call, so the 0 written in InitializeSubscription keeps
            // this handler idle until the step marks completion.
            DataItem isFieldbaselineComplete = _DeviceWidget.GetItem("IsFieldBaseLineCompleted");
            if (isFieldbaselineComplete != null)
            {
                // Convert.ToUInt16 turns a null value into 0, so no run starts; a value of 1 or
                // "1" starts one, 2 does not, and a negative or non-numeric value throws.
                if (Convert.ToUInt16(isFieldbaselineComplete.Value) == 1)
                {
                    // Waits 5 seconds before starting the run without blocking the calling thread.
                    await Task.Delay(5000);
                    // The same mediator serves the reference-point step and the baseline step, so
                    // the widget name picks the operation.
                    if (_DeviceWidget.Name != null && _DeviceWidget.Name == "Step4FieldReferencePointWidget")
                    {
                        // Only this exact widget name selects the reference-point operation; any
                        // other name, including null, runs the baseline operation.
                        _DeviceWidget.ExecuteOperation("FieldReferenceRunNormalMeterVerificationOperation");
                    }
                    else
                    {
                        _DeviceWidget.ExecuteOperation("FieldBaselineRunNormalMeterVerificationOperation");
                    }
                }
            }
        }
        #endregion
    }
}
