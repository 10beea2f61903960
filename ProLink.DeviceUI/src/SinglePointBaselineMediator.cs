#region Using

using System;
using ProLink.Infrastructure;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

#endregion

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Single Point Baseline Meditor is used to show/hide button,label controls based on requirement.
    /// </summary>
    public class SinglePointBaselineMediator : WidgetMediatorBase
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">mediator name</param> 
        /// <param name="dataConfiguration">WidgetDataConfiguration instance (required, not optional)</param>
        /// <param name="widgetDefinition">WidgetDefinition instance</param>     
        public SinglePointBaselineMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Sets the default layout once the subscription exists, before any read has completed.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            ShowHideControls();
        }

        /// <summary>
        /// Runs again after every read so the default layout is restored each time fresh data
        /// arrives.
        /// </summary>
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

            // Order matters: the Hide/Show factory value buttons swap, so only ShowFactoryValues
            // and RunMeterVerificationBaseline start visible.
            _DeviceWidget.HideItem("SetAlgorithmState");
            HideShowButtons("HideFactoryValues", false);
            HideShowButtons("ShowFactoryValues", true);
            HideShowButtons("RunMeterVerificationBaseline", true);
            HideShowButtons("AbortMeterVerificationBaseline", false);
            // Hides HideFactoryValues a second time by direct cast; the result matches the earlier
            // HideShowButtons call.
            var HideFactoryValuesControl = _DeviceWidget.GetControl("HideFactoryValues");
            if(HideFactoryValuesControl != null)
            {
                var Prolink = HideFactoryValuesControl as ProLinkButton;
                if(Prolink != null)
                {
                    Prolink.Visible = false;
                }
            }

            var control = _DeviceWidget.GetControl("MVSinglePointBaselineProgress");
            // With no progress bar on this widget the method stops here, so the three labels below
            // keep whatever visibility they had.
            if (control == null) return;

            var progress = control as ProLinkProgressBar;
            //Hide the progress bar by default.
            if (progress != null) progress.Visible = false;

            HideShowLabelControls("BaselineProgressStatus", false);
            HideShowLabelControls("SetAlgorithmState", false);
            HideShowLabelControls("BaselineAbortMessage", false);
        }
        /// <summary>
        /// hide or show prolink label controls.
        /// </summary>
        /// <param name="name">Name of the prolink label.</param>
        /// <param name="status">to show/hide true/flase.</param>
        private void HideShowLabelControls(string name, bool status)
        {
            // Missing names, or controls that are not a LabelControl, are ignored silently.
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
            // Missing names, or controls that are not a ProLinkButton, are ignored silently; the
            // button's Visible is set to status.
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
