/*
 * Shows and hides the steps of a viscosity referral widget according to the selected referral
 * method, and relabels the temperature and viscosity headers with the current units. Each
 * lifecycle hook (before read, after read, user edit, device change) runs the base handling first
 * and then re-applies control visibility. After reads and after device changes, the unit labels
 * are also rebuilt. A user edit refreshes only the temperature label, and only when the referral
 * method item changed. Every item and control is found by name through _DeviceWidget, and any that
 * cannot be found is skipped instead of failing.
 */
using System;
using System.Text;

namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;

    using PLog = global::PLog;

    /// <summary>
    /// Represents a class for handling the viscosity referral configuration widget.
    /// </summary>
    internal class BaseViscosityConfigurationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseViscosityConfigurationMediator"/> class.
        /// </summary>
        /// <param name="name">The name to use for identifying this instance.</param>
        /// <param name="dataConfiguration">The <see cref="IDeviceWidget"/> to use for accessing configuration data.</param>
        public BaseViscosityConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :
            base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Initializes subscription
        /// </summary>
        public override void InitializeSubscription()
        {
            // Setup complete
            base.InitializeSubscription();
        }

        /// <summary>
        /// Handles the before read items.
        /// </summary>
        /// <param name="itemsToReadCollection">The items to read collection.</param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            // The base handling runs first. Visibility is then set from whatever value the method
            // item holds before the read, so it can be re-applied after the read completes.
            base.BeforeReadItems(itemsToReadCollection);
            this.EnableDisableControls();
        }

        /// <summary>
        /// Handles the after read items.
        /// </summary>
        /// <param name="eventArgs">The <see cref="ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Visibility and both kinds of labels are refreshed here because the read has just
            // replaced the item values they depend on.
            base.AfterReadItems(source, eventArgs);
            this.EnableDisableControls();
            this.SetLabel();
            this.SetTemperatureLabel();
        }

        /// <summary>
        /// Event handling method for the _DeviceWidget DeviceValueChanged
        /// </summary>
        /// <param name="sender">Object that is calling this method</param>
        /// <param name="eventArgs">DataItem event argument</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handling runs before the visibility update, so the edited method value is
            // the one EnableDisableControls compares against. Unit labels are not rebuilt on user
            // edits.
            base.UserValueChanged(sender, eventArgs);
            this.EnableDisableControls();
            // Items are matched by name. Only a change to the referral method affects which label
            // text DEN_RefTemp1 should show.
            if (eventArgs.Item.Name == "DEN_ReferredViscMethod")
            {
                this.SetTemperatureLabel();
            }
        }

        /// <summary>
        /// Event handling method for the _DeviceWidget DeviceValueChanged.
        /// </summary>
        /// <param name="sender">Object that is calling this method</param>
        /// <param name="eventArgs">DataItem event argument</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // A device-side change may be to a unit item, so SetLabel runs on every change, not
            // just for the method item.
            base.DeviceValueChanged(sender, eventArgs);
            this.EnableDisableControls();
            this.SetLabel();
            this.SetTemperatureLabel();
        }

        #region HelperMethods

        /// <summary>
        /// Method to enable/disable controls
        /// </summary>
        public void EnableDisableControls()
        {
            // When the widget has no referral method item, the method returns without touching any
            // control.
            var referralMethod = this._DeviceWidget.GetItem("DEN_ReferredViscMethod");
            if (referralMethod != null)
            {
                // The flags compare one stored value against 0, 1 and 2, so at most one is true.
                // Any other value leaves all three false, which hides the matrix, ASTM and single
                // sections and shows DEN_RefTemp2.
                bool isMatrix = this._DeviceWidget.IsValueEquals("DEN_ReferredViscMethod", 2);
                bool isStaticSingle = this._DeviceWidget.IsValueEquals("DEN_ReferredViscMethod", 0);
                bool isASTM = this._DeviceWidget.IsValueEquals("DEN_ReferredViscMethod", 1);
                var matrixDataControl = this._DeviceWidget.GetControl("step2Matrix");
                var refTemp = this._DeviceWidget.GetControl("Step3_RefferalTemperature");
                var matrixlabel = this._DeviceWidget.GetControl("Step4Matrixlabel");
                var method = this._DeviceWidget.GetControl("ViscosityMethodbutton");
                var densitylabel = this._DeviceWidget.GetControl("DEN_RefTemp2");
                // This block is gated only on the matrix label being found. The other controls
                // fetched above are passed to Show/Hide without their own checks.
                if (matrixlabel != null)
                {
                    // Matrix mode shows the matrix data and its label, and swaps DEN_RefTemp2 out.
                    // Every other value reverses that.
                    if (isMatrix)
                    {
                        this._DeviceWidget.ShowControl(matrixDataControl);
                        this._DeviceWidget.ShowControl(matrixlabel);
                        // Step3_RefferalTemperature is shown by each of the three recognised
                        // methods, but no branch here hides it.
                        this._DeviceWidget.ShowControl(refTemp);
                        this._DeviceWidget.HideControl(densitylabel);
                    }
                    else
                    {
                        this._DeviceWidget.HideControl(matrixlabel);
                        this._DeviceWidget.HideControl(matrixDataControl);
                        this._DeviceWidget.ShowControl(densitylabel);
                    }
                }

                // Example: with method value 1, the matrix label and data are hidden, DEN_RefTemp2
                // is shown, SteP2_ASTM and the referral temperature are shown, and step2ASTMSingle
                // is hidden.
                var stepAstm = this._DeviceWidget.GetControl("SteP2_ASTM");
                if (stepAstm != null)
                {
                    if (isASTM)
                    {
                        this._DeviceWidget.ShowControl(stepAstm);
                        this._DeviceWidget.ShowControl(refTemp);
                    }
                    else
                    {
                        this._DeviceWidget.HideControl(stepAstm);
                    }
                }

                // The single-value section follows the same pattern, with method value 0 as its
                // trigger.
                var singleControl = this._DeviceWidget.GetControl("step2ASTMSingle");
                if (singleControl != null)
                {
                    if (isStaticSingle)
                    {
                        this._DeviceWidget.ShowControl(singleControl);
                        this._DeviceWidget.ShowControl(refTemp);
                    }
                    else
                    {
                        this._DeviceWidget.HideControl(singleControl);
                    }
                }
            }
        }

        /// <summary>
        /// Method to Set label
        /// </summary>
        private void SetTemperatureLabel()
        {
            // Picks the caption of the DEN_RefTemp1 text control. Matrix mode uses the
            // ReferralTemperature resource, and any other state uses the control's own resource
            // key.
            var temperature = this._DeviceWidget.GetControl("DEN_RefTemp1");
            if (temperature != null)
            {
                // The `as` cast yields null when the control is not a TextControl, and then no
                // label is set.
                var contolTemp = temperature as ProLink.Controls.TextControl;
                var referralMethod = this._DeviceWidget.GetItem("DEN_ReferredViscMethod");

                if (contolTemp != null)
                {
                    // A missing item or a null value falls through to the default caption, so the
                    // matrix caption appears only for a readable Matrix value.
                    if (referralMethod != null && referralMethod.Value != null && Convert.ToInt16(referralMethod.Value) == (int)ReferralViscosityMethod.Matrix)
                    {
                        contolTemp.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("ReferralTemperature"));
                    }
                    else
                    {
                        contolTemp.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("DEN_RefTemp1"));
                    }
                }
            }
        }

        /// <summary>
        /// Method to Set label
        /// </summary>
        private void SetLabel()
        {
            // Both lookups use `as`, so a control or item of another type behaves as if absent and
            // its label is left unchanged.
            var staticTextblock = this._DeviceWidget.GetControl("Matrixrowlabel") as ProLink.Controls.ProLinkStaticTextBlock;
            var tempUnit = this._DeviceWidget.GetItem("TemperatureUnitCode") as ProLink.Core.Client.EnumDataItem;

            // The temperature unit text comes from CurrentEnumDataValue, so a unit item without a
            // current enum entry leaves the header untouched.
            if (tempUnit != null && tempUnit.CurrentEnumDataValue != null && staticTextblock != null)
            {
                // Captions take the form resource text + " ( " + unit + " )". For example,
                // "Temperature" with unit text "degC" gives "Temperature ( degC )".
                staticTextblock.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " + tempUnit.CurrentEnumDataValue.Text + " )");
            }

            // The viscosity unit is checked on Value rather than CurrentEnumDataValue, and its
            // text comes from GetFormatedText.
            var viscUnit = this._DeviceWidget.GetItem("SpecialViscosityUnit") as ProLink.Core.Client.EnumDataItem;
            var staticTextblock1 = this._DeviceWidget.GetControl("MatrixColumnlabel") as ProLink.Controls.ProLinkStaticTextBlock;
            if (viscUnit != null && viscUnit.Value != null && staticTextblock1 != null)
            {
                staticTextblock1.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " + viscUnit.GetFormatedText() + " )");
            }

            var labMatrix1TemperatureUnit1 = this._DeviceWidget.GetControl("Fluidgrid1Temperature") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1TemperatureUnit2 = this._DeviceWidget.GetControl("Fluidgrid2Temperature") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1TemperatureUnit3 = this._DeviceWidget.GetControl("Fluidgrid3Temperature") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1TemperatureUnit4 = this._DeviceWidget.GetControl("Fluidgrid4Temperature") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1TemperatureUnit5 = this._DeviceWidget.GetControl("Fluidgrid5Temperature") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1TemperatureUnit6 = this._DeviceWidget.GetControl("Fluidgrid6Temperature") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1TemperatureUnit7 = this._DeviceWidget.GetControl("Fluidgrid7Temperature") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1TemperatureUnit8 = this._DeviceWidget.GetControl("Fluidgrid8Temperature") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1TemperatureUnitSingle = this._DeviceWidget.GetControl("Fluidgrid_Single_Temperature") as ProLink.Controls.ProLinkStaticTextBlock;
            // All eight grid temperature labels must be found before any is written. The
            // single-grid label is optional and is written through `?.`, so it updates only when
            // the eight grid labels also exist.
            if (tempUnit != null && tempUnit.CurrentEnumDataValue != null && labMatrix1TemperatureUnit1 != null && labMatrix1TemperatureUnit2 != null && labMatrix1TemperatureUnit3 != null && labMatrix1TemperatureUnit4 != null && labMatrix1TemperatureUnit5 != null && labMatrix1TemperatureUnit6 != null && labMatrix1TemperatureUnit7 != null && labMatrix1TemperatureUnit8 != null)
            {
                labMatrix1TemperatureUnit1.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " + tempUnit.CurrentEnumDataValue.Text + " )");
                labMatrix1TemperatureUnit2.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " + tempUnit.CurrentEnumDataValue.Text + " )");
                labMatrix1TemperatureUnit3.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " + tempUnit.CurrentEnumDataValue.Text + " )");
                labMatrix1TemperatureUnit4.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " + tempUnit.CurrentEnumDataValue.Text + " )");
                labMatrix1TemperatureUnit5.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " + tempUnit.CurrentEnumDataValue.Text + " )");
                labMatrix1TemperatureUnit6.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " + tempUnit.CurrentEnumDataValue.Text + " )");
                labMatrix1TemperatureUnit7.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " + tempUnit.CurrentEnumDataValue.Text + " )");
                labMatrix1TemperatureUnit8.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " + tempUnit.CurrentEnumDataValue.Text + " )");
                labMatrix1TemperatureUnitSingle?.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Temperature") + " ( " + tempUnit.CurrentEnumDataValue.Text + " )");
            }

            var labMatrix1ViscosityUnit1 = this._DeviceWidget.GetControl("Fluidgrid1Viscosity") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1ViscosityUnit2 = this._DeviceWidget.GetControl("Fluidgrid2Viscosity") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1ViscosityUnit3 = this._DeviceWidget.GetControl("Fluidgrid3Viscosity") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1ViscosityUnit4 = this._DeviceWidget.GetControl("Fluidgrid4Viscosity") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1ViscosityUnit5 = this._DeviceWidget.GetControl("Fluidgrid5Viscosity") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1ViscosityUnit6 = this._DeviceWidget.GetControl("Fluidgrid6Viscosity") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1ViscosityUnit7 = this._DeviceWidget.GetControl("Fluidgrid7Viscosity") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1ViscosityUnit8 = this._DeviceWidget.GetControl("Fluidgrid8Viscosity") as ProLink.Controls.ProLinkStaticTextBlock;
            var labMatrix1ViscosityUnitSingle = this._DeviceWidget.GetControl("Fluidgrid_Single_Viscosity") as ProLink.Controls.ProLinkStaticTextBlock;
            // This uses the same all-eight rule as the temperature labels, applied to the
            // viscosity captions and the viscosity unit item.
            if (viscUnit != null && viscUnit.Value != null && labMatrix1ViscosityUnit1 != null && labMatrix1ViscosityUnit2 != null && labMatrix1ViscosityUnit3 != null && labMatrix1ViscosityUnit4 != null && labMatrix1ViscosityUnit5 != null && labMatrix1ViscosityUnit6 != null && labMatrix1ViscosityUnit7 != null && labMatrix1ViscosityUnit8 != null)
            {
                labMatrix1ViscosityUnit1.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " + viscUnit.GetFormatedText() + " )");
                labMatrix1ViscosityUnit2.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " + viscUnit.GetFormatedText() + " )");
                labMatrix1ViscosityUnit3.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " + viscUnit.GetFormatedText() + " )");
                labMatrix1ViscosityUnit4.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " + viscUnit.GetFormatedText() + " )");
                labMatrix1ViscosityUnit5.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " + viscUnit.GetFormatedText() + " )");
                labMatrix1ViscosityUnit6.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " + viscUnit.GetFormatedText() + " )");
                labMatrix1ViscosityUnit7.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " + viscUnit.GetFormatedText() + " )");
                labMatrix1ViscosityUnit8.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " + viscUnit.GetFormatedText() + " )");
                labMatrix1ViscosityUnitSingle?.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("Viscosity") + " ( " + viscUnit.GetFormatedText() + " )");
            }
        }
        #endregion
    }
}
