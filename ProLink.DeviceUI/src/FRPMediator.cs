/*
 * Swaps a fixed set of static labels to alternative resource strings, and reveals a disclaimer
 * layout, when the device reports the IsFRPSuccess feature. InitializeSubscription runs the base
 * setup first and then calls SetLabel once per label, with the control name and the resource key
 * to show.
 */
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class FRPMediator : WidgetMediatorBase
    {
        #region Constructor
        public FRPMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Overriden Methods
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // Without the feature, the labels keep their current text and the disclaimer layout is
            // left as it is.
            if (_DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess"))
            {
                SetLabel("AboutSmartMeterVerificationFieldReferencePoint", "Reset1600EAboutSmartMeterVerificationFieldReferencePoint");
                SetLabel("RequirementsSmartMeterVerificationFieldReferencePoint", "Reset1600ERequirementsSmartMeterVerificationFieldReferencePoint");
                SetLabel("CoreProcessorOrTransmitter", "Reset1600ECoreProcessorOrTransmitter");
                SetLabel("SensorSinglePhaseProcess", "Reset1600ESensorSinglePhaseProcess");
                SetLabel("FlowStoppedReferencePoint", "Reset1600EFlowStoppedReferencePoint");
                SetLabel("ExitProcedure", "Reset1600EExitProcedure");
                SetLabel("1600EInstructions", "Reset1600EInstructions");
                // The disclaimer is made visible only when the control exists and is a stack
                // layout; any other control under that name is left untouched.
                IProLinkControl cntrl = _DeviceWidget.GetControl("DisclaimerLayout");
                if (cntrl != null)
                {
                    ProLinkStackLayout static1600LabelVisibility = cntrl as ProLinkStackLayout;
                    if (static1600LabelVisibility != null)
                    {
                        static1600LabelVisibility.Visible = true;
                    }
                }
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Looks up the named control, resolves the resource key through the widget's resource
        /// provider and sets the result as label text; a missing control, or one that isn't a
        /// static text block, is skipped without error.
        /// </summary>
        private void SetLabel(string labelControl, string labelText)
        {
            IProLinkControl cntrl = _DeviceWidget.GetControl(labelControl);
            if (cntrl != null)
            {
                var StaticLebel = cntrl as ProLinkStaticTextBlock;
                if (StaticLebel != null)
                    StaticLebel.SetLabelText(_DeviceWidget.ResourceProvider.GetString(labelText));
            }
        }

        #endregion
    }
}
