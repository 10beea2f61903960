/*
 * Keeps a viscosity configuration widget's layout and captions in step with the device's data.
 * Each lifecycle hook inherited from WidgetMediatorBase first runs the base handler. It then calls
 * EnableDisableControls to show or hide the step panels that belong to the selected
 * DEN_ReferredViscMethod. The read-complete and device-change hooks then refresh every caption:
 * SetLabel writes unit-bearing headings from the TemperatureUnitCode and SpecialViscosityUnit
 * items, and SetTemperatureLabel swaps the DEN_RefTemp1 caption by method. All state lives in the
 * shared _DeviceWidget, and controls and items are looked up by name on each call, so any that are
 * absent are skipped rather than cached.
 */
#region

using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

#endregion

namespace ProLink.Density
{
    /// <summary>
    /// Mediator for the viscosity configuration widget; it holds no fields of its own and works
    /// only through the _DeviceWidget supplied by WidgetMediatorBase.
    /// </summary>
    internal class BaseViscosityConfigurationMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Public methods

        /// <summary>
        ///     Initializes a new instance of the BaseViscosityConfigurationMediator class.
        /// </summary>
        /// <param name="name">Name of the widget.</param>
        /// <param name="dataConfiguration">Data Configuration instance of the device holding this widget.</param>
        /// <param name="widgetDefinition">Configuration information for this widget</param>
        public BaseViscosityConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        ///     Initializes all subscriptions.
        /// </summary>
        public override void InitializeSubscription()
        {
            // Adds no subscriptions beyond those the base class sets up.
            base.InitializeSubscription();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Visibility is recomputed from the values the widget already holds before the read
        /// starts; captions are not touched here and wait for AfterReadItems.
        /// </summary>
        public override void BeforeReadItems(ProLink.Core.ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            EnableDisableControls();
        }

        /// <summary>
        /// Full refresh once read results arrive: panel visibility first, then the unit headings,
        /// then the DEN_RefTemp1 caption.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisableControls();
            SetLabel();
            SetTemperatureLabel();
        }

        /// <summary>
        /// Visibility is recomputed on every user edit so a method switch takes effect at once.
        /// Only a change to DEN_ReferredViscMethod refreshes the DEN_RefTemp1 caption, and SetLabel
        /// is not called here, so a user edit to a unit item leaves the unit headings unchanged
        /// until the next read or device change.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            EnableDisableControls();
            if (eventArgs.Item.Name == "DEN_ReferredViscMethod")
                SetTemperatureLabel();
        }

        /// <summary>
        /// Same refresh sequence as AfterReadItems, run when the device reports a changed value.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisableControls();
            SetLabel();
            SetTemperatureLabel();
        }

        /// <summary>
        /// Picks the caption for the DEN_RefTemp1 text control from resource strings. It does
        /// nothing when the control is missing or is not a TextControl.
        /// </summary>
        private void SetTemperatureLabel()
        {
            var DEN_RefTemp1 = _DeviceWidget.GetControl("DEN_RefTemp1");
            if (DEN_RefTemp1 != null)
            {
                var ctrl = DEN_RefTemp1 as TextControl;
                var DEN_ReferredViscMethod = _DeviceWidget.GetItem("DEN_ReferredViscMethod");
                if (ctrl != null)
                {
                    // The method value is converted with Convert.ToInt16 and compared to the
                    // Matrix member. If the item is missing or its value is null, the else branch
                    // runs and the caption falls back to the DEN_RefTemp1 resource string.
                    if (DEN_ReferredViscMethod != null && DEN_ReferredViscMethod.Value != null &&
                        Convert.ToInt16(DEN_ReferredViscMethod.Value) == (int)MiscConstants.DensityViscosityMethod.Matrix)
                        ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("ReferralTemperature"));
                    else
                        ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("DEN_RefTemp1"));
                }
            }
        }

        /// <summary>
        /// Builds unit-bearing headings for the matrix row and column labels and for the fluid grid
        /// labels. Each heading is a resource word followed by the unit text in spaced parentheses.
        /// </summary>
        private void SetLabel()
        {
            var TemperatureReferralMatrix = _DeviceWidget.GetControl("Matrixrowlabel") as ProLinkStaticTextBlock;
            var temperatureUnit = _DeviceWidget.GetItem("TemperatureUnitCode") as EnumDataItem;
            if (temperatureUnit != null
                && temperatureUnit.CurrentEnumDataValue != null
                && TemperatureReferralMatrix != null)
            {
                // For example, a "Temperature" resource of Temperature and a unit text of X give
                // "Temperature ( X )". The row heading is skipped if the unit item, its current
                // enum value or the label is missing.
                TemperatureReferralMatrix.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " +
                                                       temperatureUnit.CurrentEnumDataValue.Text + " )");
            }

            // The viscosity unit text comes from GetFormatedText on the item itself, not from
            // CurrentEnumDataValue.Text as the temperature unit does, and the null check is on
            // Value.
            var ViscosityReferralMatrix = _DeviceWidget.GetItem("SpecialViscosityUnit") as EnumDataItem;
            var viscosityColumnLabel = _DeviceWidget.GetControl("MatrixColumnlabel") as ProLinkStaticTextBlock;
            if (ViscosityReferralMatrix != null
                && ViscosityReferralMatrix.Value != null
                && viscosityColumnLabel != null)
            {
                viscosityColumnLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " +
                                   ViscosityReferralMatrix.GetFormatedText() + " )");
            }


            var fluidGrid1TemperatureLabel = _DeviceWidget.GetControl("Fluidgrid1Temperature") as ProLinkStaticTextBlock;
            var fluidGrid2TemperatureLabel = _DeviceWidget.GetControl("Fluidgrid2Temperature") as ProLinkStaticTextBlock;

            var fluidGrid3TemperatureLabel = _DeviceWidget.GetControl("Fluidgrid3Temperature") as ProLinkStaticTextBlock;
            var fluidGrid4TemperatureLabel = _DeviceWidget.GetControl("Fluidgrid4Temperature") as ProLinkStaticTextBlock;

            var fluidGrid5TemperatureLabel = _DeviceWidget.GetControl("Fluidgrid5Temperature") as ProLinkStaticTextBlock;
            var fluidGrid6TemperatureLabel = _DeviceWidget.GetControl("Fluidgrid6Temperature") as ProLinkStaticTextBlock;
            var fluidGrid7TemperatureLabel = _DeviceWidget.GetControl("Fluidgrid7Temperature") as ProLinkStaticTextBlock;
            var fluidGrid8TemperatureLabel = _DeviceWidget.GetControl("Fluidgrid8Temperature") as ProLinkStaticTextBlock;
            var singleTemperatureLabel = _DeviceWidget.GetControl("Fluidgrid_Single_Temperature") as ProLinkStaticTextBlock;

            // All-or-nothing: the eight numbered fluid grid temperature labels are written only
            // when every one of them resolves. The single label is optional, but it is written
            // only inside this block, so it stays unchanged if any of the eight is missing.
            if (temperatureUnit != null
                && temperatureUnit.CurrentEnumDataValue != null
                && fluidGrid1TemperatureLabel != null
                && fluidGrid2TemperatureLabel != null
                && fluidGrid3TemperatureLabel != null
                && fluidGrid4TemperatureLabel != null
                && fluidGrid5TemperatureLabel != null
                && fluidGrid6TemperatureLabel != null
                && fluidGrid7TemperatureLabel != null
                && fluidGrid8TemperatureLabel != null)
            {
                fluidGrid1TemperatureLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " +
                                temperatureUnit.CurrentEnumDataValue.Text + " )");
                fluidGrid2TemperatureLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " +
                                temperatureUnit.CurrentEnumDataValue.Text + " )");
                fluidGrid3TemperatureLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " +
                                 temperatureUnit.CurrentEnumDataValue.Text + " )");
                fluidGrid4TemperatureLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " +
                                 temperatureUnit.CurrentEnumDataValue.Text + " )");
                fluidGrid5TemperatureLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " +
                                 temperatureUnit.CurrentEnumDataValue.Text + " )");
                fluidGrid6TemperatureLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " +
                                 temperatureUnit.CurrentEnumDataValue.Text + " )");
                fluidGrid7TemperatureLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " +
                                 temperatureUnit.CurrentEnumDataValue.Text + " )");
                fluidGrid8TemperatureLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " +
                                 temperatureUnit.CurrentEnumDataValue.Text + " )");
                if (singleTemperatureLabel != null)
                    singleTemperatureLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " +
                                      temperatureUnit.CurrentEnumDataValue.Text + " )");
            }

            var fluidGrid1ViscosityLabel = _DeviceWidget.GetControl("Fluidgrid1Viscosity") as ProLinkStaticTextBlock;
            var fluidGrid2ViscosityLabel = _DeviceWidget.GetControl("Fluidgrid2Viscosity") as ProLinkStaticTextBlock;

            var fluidGrid3ViscosityLabel = _DeviceWidget.GetControl("Fluidgrid3Viscosity") as ProLinkStaticTextBlock;
            var fluidGrid4ViscosityLabel = _DeviceWidget.GetControl("Fluidgrid4Viscosity") as ProLinkStaticTextBlock;

            var fluidGrid5ViscosityLabel = _DeviceWidget.GetControl("Fluidgrid5Viscosity") as ProLinkStaticTextBlock;
            var fluidGrid6ViscosityLabel = _DeviceWidget.GetControl("Fluidgrid6Viscosity") as ProLinkStaticTextBlock;
            var fluidGrid7ViscosityLabel = _DeviceWidget.GetControl("Fluidgrid7Viscosity") as ProLinkStaticTextBlock;
            var fluidGrid8ViscosityLabel = _DeviceWidget.GetControl("Fluidgrid8Viscosity") as ProLinkStaticTextBlock;

            var singleViscosityLabel = _DeviceWidget.GetControl("Fluidgrid_Single_Viscosity") as ProLinkStaticTextBlock;

            // Same all-or-nothing rule for the eight viscosity labels, with the optional single
            // label set only when all eight exist and the viscosity unit item has a value.
            if (ViscosityReferralMatrix != null
                && ViscosityReferralMatrix.Value != null
                && fluidGrid1ViscosityLabel != null
                && fluidGrid2ViscosityLabel != null
                && fluidGrid3ViscosityLabel != null
                && fluidGrid4ViscosityLabel != null
                && fluidGrid5ViscosityLabel != null
                && fluidGrid6ViscosityLabel != null
                && fluidGrid7ViscosityLabel != null
                && fluidGrid8ViscosityLabel != null)
            {
                fluidGrid1ViscosityLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " +
                                 ViscosityReferralMatrix.GetFormatedText() + " )");
                fluidGrid2ViscosityLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " +
                                 ViscosityReferralMatrix.GetFormatedText() + " )");
                fluidGrid3ViscosityLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " +
                                  ViscosityReferralMatrix.GetFormatedText() + " )");
                fluidGrid4ViscosityLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " +
                                  ViscosityReferralMatrix.GetFormatedText() + " )");
                fluidGrid5ViscosityLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " +
                                  ViscosityReferralMatrix.GetFormatedText() + " )");
                fluidGrid6ViscosityLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " +
                                  ViscosityReferralMatrix.GetFormatedText() + " )");
                fluidGrid7ViscosityLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " +
                                  ViscosityReferralMatrix.GetFormatedText() + " )");
                fluidGrid8ViscosityLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " +
                                  ViscosityReferralMatrix.GetFormatedText() + " )");
                if (singleViscosityLabel != null)
                    singleViscosityLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " +
                                     ViscosityReferralMatrix.GetFormatedText() + " )");
            }
        }

        /// <summary>
        /// Shows or hides the step panels according to DEN_ReferredViscMethod. The whole method
        /// does nothing when that item is absent. Each group of panels is touched only when its
        /// gating control (Step4Matrixlabel, SteP2_ASTM, step2ASTMSingle) resolves.
        /// </summary>
        public void EnableDisableControls()
        {
            if (_DeviceWidget.GetItem("DEN_ReferredViscMethod") != null)
            {
                // Three flags, one per method value: ReferralMatrix for Matrix, ASTMSingle for
                // ASTM_D_6822_02 and ReferralMatrixASTM for Float. If the method is none of these,
                // every gated panel group takes its hidden branch.
                var ReferralMatrix = _DeviceWidget.IsValueEquals<int>("DEN_ReferredViscMethod", (int)MiscConstants.DensityViscosityMethod.Matrix);
                var ASTMSingle = _DeviceWidget.IsValueEquals<int>("DEN_ReferredViscMethod", (int)MiscConstants.DensityViscosityMethod.ASTM_D_6822_02);
                var ReferralMatrixASTM = _DeviceWidget.IsValueEquals<int>("DEN_ReferredViscMethod", (int)MiscConstants.DensityViscosityMethod.Float);
                var step2Matrix = _DeviceWidget.GetControl("step2Matrix");
                var Step3_RefferalTemperature = _DeviceWidget.GetControl("Step3_RefferalTemperature");
                var Step4Matrixlabel = _DeviceWidget.GetControl("Step4Matrixlabel");
                var btnVisMethod = _DeviceWidget.GetControl("ViscosityMethodbutton");
                var DEN_RefTemp2 = _DeviceWidget.GetControl("DEN_RefTemp2");
                // Step4Matrixlabel gates the matrix group. Without it, step2Matrix and
                // DEN_RefTemp2 keep whatever visibility they already had.
                if (Step4Matrixlabel != null)
                {
                    if (ReferralMatrix)
                    {
                        // Matrix method: the matrix steps and the referral temperature step are
                        // shown, and the second reference temperature is hidden.
                        _DeviceWidget.ShowControl(step2Matrix);
                        _DeviceWidget.ShowControl(Step4Matrixlabel);
                        // Step3_RefferalTemperature is shown by each of the three method branches
                        // but is never hidden by this method, so it stays visible after switching
                        // away from a method that showed it.
                        _DeviceWidget.ShowControl(Step3_RefferalTemperature);
                        _DeviceWidget.HideControl(DEN_RefTemp2);
                    }
                    else
                    {
                        // Any other method hides the matrix steps and brings back DEN_RefTemp2.
                        _DeviceWidget.HideControl(Step4Matrixlabel);
                        _DeviceWidget.HideControl(step2Matrix);
                        _DeviceWidget.ShowControl(DEN_RefTemp2);
                    }
                }

                var SteP2_ASTM = _DeviceWidget.GetControl("SteP2_ASTM");
                if (SteP2_ASTM != null)
                {
                    // ReferralMatrixASTM is true for the Float method, which shows SteP2_ASTM
                    // together with the referral temperature step.
                    if (ReferralMatrixASTM)
                    {
                        _DeviceWidget.ShowControl(SteP2_ASTM);
                        _DeviceWidget.ShowControl(Step3_RefferalTemperature);
                    }
                    else
                    {
                        _DeviceWidget.HideControl(SteP2_ASTM);
                    }
                }

                var step2ASTMSingle = _DeviceWidget.GetControl("step2ASTMSingle");
                if (step2ASTMSingle != null)
                {
                    // ASTM_D_6822_02 method: shows step2ASTMSingle and the referral temperature
                    // step. Otherwise only step2ASTMSingle is hidden.
                    if (ASTMSingle)
                    {
                        _DeviceWidget.ShowControl(step2ASTMSingle);
                        _DeviceWidget.ShowControl(Step3_RefferalTemperature);
                    }
                    else
                    {
                        _DeviceWidget.HideControl(step2ASTMSingle);
                    }
                }
            }
        }

        #endregion
    }
}
