#region Using

using ProLink.Infrastructure;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

#endregion

namespace ProLink.DeviceUI
{
    /// <summary>
    /// To show/hide buttons controls based on user selection.
    /// </summary>
    public class RunMeterVerificationMediator : WidgetMediatorBase
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Mediator name</param> 
        /// <param name="dataConfiguration">WidgetDataConfiguration instance (required, not optional)</param>
        /// <param name="widgetDefinition">WidgetDefinition instance</param>     
        public RunMeterVerificationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Applies the default run widget layout on subscription and again after each read.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            ShowHideControls();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            ShowHideControls();
        }

        /// <summary>
        /// To show/hide buttons, lable controls.
        /// </summary>
        private void ShowHideControls()
        {
            //Hide AIR data DataGroup controls.
            _DeviceWidget.HideGroup("AirXmtrData");
            // Current value and run buttons start in their idle state: Show and Run visible, Hide
            // and Abort hidden.
            HideShowButtons("HideCurrentValues", false);
            HideShowButtons("ShowCurrentValues", true);
            HideShowButtons("AbortMeterVerification", false);
            HideShowButtons("RunMeterVerification", true);


            //Shows hide whether its AIR or Live Data.
            var control = _DeviceWidget.GetControl("MeterVerificationProgressStatus");

            // Without the progress status control the method returns early, so the status labels
            // and the save control are not touched.
            if (control == null) return;
            var progress = control as ProLinkProgressBar;
            //Hide the progress bar by default.
            if (progress != null) progress.Visible = false;

            //To hide baseline status, abort, setalgostate on run widget.
            HideShowLabelControls("BaselineProgressStatus", false);
            // Every status label is hidden, so no completed or aborted message from an earlier run
            // stays on screen.
            HideShowLabelControls("BaselineCompletedStatus", false);
            HideShowLabelControls("SetAlgorithmState", false);
            HideShowLabelControls("AbortMessage", false);

            //Hide saving result stackpanel on run widget.
            var defaultControl = _DeviceWidget.GetControl("DataSaveControl");
            // The save results control is hidden only when it exists and is a
            // ProlinkImageHyperlinkData.
            if (defaultControl == null) return;

            var prolink = defaultControl as ProlinkImageHyperlinkData;
            if (prolink != null) prolink.Visible = false;
        }
        /// <summary>
        /// hide or show prolink label controls.
        /// </summary>
        /// <param name="name">Name of the prolink label.</param>
        /// <param name="status">to show/hide true/flase.</param>
        private void HideShowLabelControls(string name, bool status)
        {
            // Ignores missing names or non-label controls.
            var control = _DeviceWidget.GetControl(name);
            if (control == null) return;
            var progress = control as LabelControl;
            if (progress != null)
            {
                if (status)
                    _DeviceWidget.ShowControl(progress);
                else
                    _DeviceWidget.HideControl(progress);
            }
        }
        /// <summary>
        /// hide or show prolink Button controls.
        /// </summary>
        /// <param name="name">Name of the prolink label.</param>
        /// <param name="status">To show/hide true/flase.</param>
        private void HideShowButtons(string name, bool status)
        {
            // Ignores missing names or non-button controls.
            var control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                var progress = control as ProLinkButton;
                if (progress != null)
                {
                    if (status)
                        progress.Visible = true;
                    else
                        progress.Visible = false;
                }
            }
        }
    }
}
