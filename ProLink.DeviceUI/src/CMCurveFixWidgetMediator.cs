/*
 * Keeps a curve-fix widget's shown curve name and gas purity row labels in step with the device.
 * The curve name is built once, during subscription setup, from the device's curve configuration
 * index and curve name string; any error while reading or setting it is logged rather than raised.
 * The gas labels are rebuilt at setup, after each subscribe and after each item read, but only
 * when the "IsOrionGasDensity" feature is enabled and the software revision is at least 17. Each
 * rebuild reads the widget's "GasPurityVariable" selection and rewrites the labels of two text
 * controls from localized resources.
 */
using System;
using System.Text;
using ProLink.Core.Client;
using NLog;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class CMCurveFixWidgetMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Contains any of the logging information for various log levels
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Constructor for a curve fix widget mediator
        /// </summary>
        /// <param name="name">String representing the name of the mediator</param>
        /// <param name="dataConfiguration">Base class for all Device Widgets passed in</param>
        /// <param name="widgetDefinition">Contains all the information relative to the widget</param>
        public CMCurveFixWidgetMediator(string name, IDeviceWidget dataConfiguration,
                                                        WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Initializes the subscription and updates the curve name and gas labels
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // Runs after the base setup. The curve name is set only here and not in the later
            // event handlers, so it is not refreshed on later reads or subscribes.
            UpdateCurveName();

            // The same feature and revision guard is repeated before every gas label update in
            // this class, so devices that fail it never have their labels changed.
            if (Device.IsFeatureEnabled("IsOrionGasDensity") && Device.Identity.SoftwareRevision >= 17)
            {
                UpdateGasLabel();
            }

        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            if (Device.IsFeatureEnabled("IsOrionGasDensity") && Device.Identity.SoftwareRevision >= 17)
            {
                UpdateGasLabel();
            }
        }

        private void UpdateGasLabel()
        {
            DataItem gasPurityTypeItem;

            // Only used inside the null check below, so the initial 0 never selects a label set by
            // itself.
            short position = 0;

            gasPurityTypeItem = _DeviceWidget.GetItem("GasPurityVariable");

            if (gasPurityTypeItem != null && gasPurityTypeItem.Value != null)
            {
                // Convert.ToInt16 throws if the value cannot be converted or falls outside the
                // short range, and nothing here catches it, so the error reaches the event caller.
                position = Convert.ToInt16(gasPurityTypeItem.Value);

                // Example: a value of 2 formats both rows with the "RelativeDensity" resource. Any
                // value other than 0, 1 or 2 leaves both labels as they were.
                switch (position)
                {
                    case 0:
                        SetLabelUnit("PrimaryGasPurityCalculations", "SpecificGravity", "DensityPureGas");
                        SetLabelUnit("SecondaryGasPurityCalculations", "SpecificGravity", "SecondaryGas");
                        break;
                    case 1:
                        SetLabelUnit("PrimaryGasPurityCalculations", "MolecularWeight", "DensityPureGas");
                        SetLabelUnit("SecondaryGasPurityCalculations", "MolecularWeight", "SecondaryGas");
                        break;
                    case 2:
                        SetLabelUnit("PrimaryGasPurityCalculations", "RelativeDensity", "DensityPureGas");
                        SetLabelUnit("SecondaryGasPurityCalculations", "RelativeDensity", "SecondaryGas");
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Does nothing if no control has the given name or the control is not a TextControl.
        /// Otherwise the label becomes the LocalizedID resource used as a format string, with the
        /// Label resource as its first argument.
        /// </summary>
        private void SetLabelUnit(string Name, string Label, string LocalizedID)
        {
            IProLinkControl labelValue;
            TextControl textControl;

            labelValue = _DeviceWidget.GetControl(Name);

            if (labelValue != null)
            {
                textControl = labelValue as TextControl;
                if (textControl != null)
                {
                    // String.Format throws if the format resource holds a placeholder with no
                    // matching argument or badly formed braces.
                    String rowlabelunit = String.Format(_DeviceWidget.ResourceProvider.GetString(LocalizedID), _DeviceWidget.ResourceProvider.GetString(Label));
                    textControl.SetLabel(rowlabelunit);
                }
            }

        }
        /// <summary>
        /// Gets the Curve Name
        /// </summary>
        private void UpdateCurveName()
        {
            try
            {
                //Get the Index Value
                int curveIndex = Device.ReadValue<int>("CurveConfigurationIndex");

                //Get the Curve Name
                string curveName = Device.ReadValue<string>("CurveNName_Str12");

                // The index is shown counted from one and joined to the name by a space; for
                // example, index 2 and name "ABC" give "3 ABC".
                _DeviceWidget.SetValue("ActiveEDCurveName", (curveIndex + 1).ToString() + " " + curveName);
            }
            catch(Exception exception)
            {
                // The exception is only logged, so a failed read leaves "ActiveEDCurveName"
                // holding whatever it held before.
                log.Error("Exception Captured", exception);
            }

        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (Device.IsFeatureEnabled("IsOrionGasDensity") && Device.Identity.SoftwareRevision >= 17)
            {
                UpdateGasLabel();
            }

        }
    }
}
