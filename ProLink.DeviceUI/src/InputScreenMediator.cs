/*
 * Sets which input-status fields a device shows after subscription, then hides the whole widget
 * when none of the subscribed items' controls is visible. It chooses its rules by device type code
 * and software revision. The type checks run in order and only the first match applies: the two
 * MVD codes, LM series revisions 43 to 44, MVD Gen1, and finally a general branch. The general
 * branch adds Orion volume, temperature and mass coil fields and a ProPAD override. Each branch
 * calls ShowHideWidget last, because it reads the visibility the branch has just set.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.MessageBox;
using System.Windows;
using System.Linq.Expressions;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Shows or hides input-status fields depending on the device type and enabled features, then
    /// hides the whole widget when none of its fields are visible.
    /// </summary>
    class InputScreenMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Either MVD code takes the first branch. There, discrete input 1 depends on the batcher
        /// feature and on channel B discrete output being off.
        /// </summary>
        private const int MvdDeviceTypeCode = 57;
        private const int MvdAlternateDeviceTypeCode = 59;
        /// <summary>
        /// Either ProPAD code makes the general branch force discrete input 1 visible after its
        /// channel C check has run.
        /// </summary>
        private const int ProPADDeviceTypeCode = 22;
        private const int ProPADAlternateDeviceTypeCode = 65;

        #region Constructors

        public InputScreenMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Protected Instance Methods

        /// <summary>
        /// The base subscription step runs first, and this method only adjusts visibility
        /// afterwards.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // While offline, no layout changes are made, so the visibility from the widget
            // definition is kept.
            if (this.Device.DataSource.GetCommunicationStatus() != CommunicationMode.Offline)
            {
                //show hide items based on direct Input Coil configuration
                if (Device.Identity.DeviceTypeCode == MvdDeviceTypeCode || Device.Identity.DeviceTypeCode == MvdAlternateDeviceTypeCode)
                {
                    // For example, batcher on with channel B discrete output off shows discrete
                    // input 1. Batcher on with that output also on hides it.
                    if (Device.IsFeatureEnabled(Feature.Batcher) && !Device.IsFeatureEnabled(Feature.ChannelBDiscreteOutput))
                    {
                        this.ShoworHideitem("0_DiscreteInput1Status", true);
                    }
                    else
                    {
                        this.ShoworHideitem("0_DiscreteInput1Status", false);
                    }
                    // ShowHideWidget runs inside each branch rather than once after them, so a new
                    // branch must also end with this call.
                    ShowHideWidget(eventArgs);
                }
                else if(Device.Identity.DeviceTypeCode == (int)DeviceType.LMSeries && (Device.Identity.SoftwareRevision >= 43 && Device.Identity.SoftwareRevision <= 44))
                {
                    // Only software revisions 43 and 44 of the LM series reach this branch, and
                    // other revisions fall through to the later checks. Here both the batcher and
                    // channel C discrete input must be on.
                    if (Device.IsFeatureEnabled(Feature.Batcher) && Device.IsFeatureEnabled(Feature.ChannelCDiscreteInput))
                    {
                        this.ShoworHideitem("0_DiscreteInput1Status", true);
                    }
                    else
                    {
                        this.ShoworHideitem("0_DiscreteInput1Status", false);
                    }
                    ShowHideWidget(eventArgs); }
                else if (Device.Identity.DeviceTypeCode == (int)DeviceType.MVDGen1)
                {
                    // MVD Gen1 uses channel B discrete input rather than the channel C check of
                    // the general branch.
                    if (Device.IsFeatureEnabled(Feature.ChannelBDiscreteInput))
                    {
                        this.ShoworHideitem("0_DiscreteInput1Status", true);
                    }
                    else
                    {
                        this.ShoworHideitem("0_DiscreteInput1Status", false);
                    }
                    ShowHideWidget(eventArgs);
                }
                else
                {
                    // This is the default rule for all other types. The Orion block repeats it
                    // with the same condition, and the ProPAD check replaces a hidden result with
                    // shown.
                    if (Device.IsFeatureEnabled(Feature.ChannelCDiscreteInput))
                    {
                        this.ShoworHideitem("0_DiscreteInput1Status", true);
                    }
                    else
                    {
                        this.ShoworHideitem("0_DiscreteInput1Status", false);
                    }

                    // For Orion the checks run in sequence, and later ones can override
                    // ExternalTemperatureInput. The Visconic/Viscomaster check and then the SGM
                    // check replace the result of the general temperature coil check.
                    if (Device.Identity.DeviceTypeCode == (int)DeviceType.Orion)
                    {
                        //Check if Volume coil is configured or not   
                        if (Device.IsFeatureEnabled(Feature.IsOrionForkDensity) && Device.IsFeatureEnabled(Feature.IsVolumeInputCoilEnabled) && (Device.IsFeatureEnabled(Feature.IsAnalogInterface) || Device.IsFeatureEnabled(Feature.IsSTPInterface)))
                        {
                            // Only the first density mode whose full condition holds decides this
                            // field. For example, fork density with the volume coil and only an
                            // STP interface shows it. Visconic with the coil and only STP fails
                            // its own check and drops to the later ones.
                            this.ShoworHideitem("MagMeterVolFlow", true);
                        }
                        else if (Device.IsFeatureEnabled(Feature.IsOrionVisconic) && Device.IsFeatureEnabled(Feature.IsVolumeInputCoilEnabled) && Device.IsFeatureEnabled(Feature.IsAnalogInterface))
                        {
                            this.ShoworHideitem("MagMeterVolFlow", true);
                        }
                        else if (Device.IsFeatureEnabled(Feature.IsOrionGasDensity) && Device.IsFeatureEnabled(Feature.IsVolumeInputCoilEnabled))
                        {
                            this.ShoworHideitem("MagMeterVolFlow", true);
                        }
                         else if (Device.IsFeatureEnabled(Feature.IsOrionSpecificGravity) || Device.IsFeatureEnabled(Feature.IsOrionRelativeDensity) || Device.IsFeatureEnabled(Feature.IsOrionMolecularWeight))
                        {
                            // Specific gravity, relative density and molecular weight share one
                            // rule: the volume coil plus an analog or STP interface.
                            if (Device.IsFeatureEnabled(Feature.IsVolumeInputCoilEnabled) && (Device.IsFeatureEnabled(Feature.IsAnalogInterface) || Device.IsFeatureEnabled(Feature.IsSTPInterface)))
                            {
                                this.ShoworHideitem("MagMeterVolFlow", true);
                            }
                            else
                            {
                                this.ShoworHideitem("MagMeterVolFlow", false);
                            }
                        }
                        else
                        {
                            // No density mode matched, so the volume field is hidden.
                            this.ShoworHideitem("MagMeterVolFlow", false);
                        }

                        // Check if Temperature coil is configured or not
                        if (Device.IsFeatureEnabled(Feature.IsTemperatureInputCoilEnabled) || Device.IsFeatureEnabled(Feature.IsLineTemperatureInputCoilEnabled))
                        {
                            this.ShoworHideitem("ExternalTemperatureInput", true);
                        }
                        else
                        {
                            this.ShoworHideitem("ExternalTemperatureInput", false);
                        }
                        // Visconic and Viscomaster also accept the reference-viscosity coil. For
                        // example, with only that coil enabled, the general check above hides the
                        // field and this check shows it again.
                        if (Device.IsFeatureEnabled(Feature.IsOrionVisconic) || Device.IsFeatureEnabled(Feature.IsOrionViscomaster))
                        {
                            if (Device.IsFeatureEnabled(Feature.IsTemperatureInputCoilEnabled) || Device.IsFeatureEnabled(Feature.IsLineTemperatureInputCoilEnabled) || Device.IsFeatureEnabled(Feature.IsRefViscTemperatureInputCoilEnabled))
                            {
                                this.ShoworHideitem("ExternalTemperatureInput", true);
                            }
                            else
                            {
                                this.ShoworHideitem("ExternalTemperatureInput", false);
                            }
                        }
                        if (Device.IsFeatureEnabled(Feature.OrionSGM))
                        {
                            // SGM ignores the plain temperature coil. With only that coil on, the
                            // earlier check shows the field and this one hides it.
                            if (Device.IsFeatureEnabled(Feature.IsLineTemperatureInputCoilEnabled) || Device.IsFeatureEnabled(Feature.IsGasTemperatureInputCoilEnabled))
                            {
                                this.ShoworHideitem("ExternalTemperatureInput", true);
                            }
                            else
                            {
                                this.ShoworHideitem("ExternalTemperatureInput", false);
                            }
                        }

                        // Check if mass coil is configured or not
                        if (Device.IsFeatureEnabled(Feature.IsOrionGasDensity) && Device.IsFeatureEnabled(Feature.IsMassInputCoilEnabled))
                        {
                            // Gas density needs only the mass coil, with no interface requirement,
                            // unlike the specific gravity group below.
                            this.ShoworHideitem("DEN_MassInputFromCoriolisMeter", true);
                        }
                         else if (Device.IsFeatureEnabled(Feature.IsOrionSpecificGravity) || Device.IsFeatureEnabled(Feature.IsOrionRelativeDensity) || Device.IsFeatureEnabled(Feature.IsOrionMolecularWeight))
                        {
                            if (Device.IsFeatureEnabled(Feature.IsMassInputCoilEnabled) && (Device.IsFeatureEnabled(Feature.IsAnalogInterface) || Device.IsFeatureEnabled(Feature.IsSTPInterface)))
                            {
                                this.ShoworHideitem("DEN_MassInputFromCoriolisMeter", true);
                            }
                            else
                            {
                                this.ShoworHideitem("DEN_MassInputFromCoriolisMeter", false);
                            }
                        }
                        else
                        {
                            this.ShoworHideitem("DEN_MassInputFromCoriolisMeter", false);
                        }

                        //Check for Digital input
                        if (Device.IsFeatureEnabled(Feature.ChannelCDiscreteInput))
                        {
                            // This uses the same condition as the check before the Orion block, so
                            // the field keeps that result here.
                            this.ShoworHideitem("0_DiscreteInput1Status", true);
                        }
                        else
                        {
                            this.ShoworHideitem("0_DiscreteInput1Status", false);
                        }
                    }
                    else if (Device.Identity.DeviceTypeCode == ProPADDeviceTypeCode || Device.Identity.DeviceTypeCode == ProPADAlternateDeviceTypeCode)
                    {
                        // ProPAD always shows the discrete input, regardless of features.
                        this._DeviceWidget.ShowItem("0_DiscreteInput1Status");
                    }

                    // This must run after all ShoworHideitem calls, because it reads the final
                    // visibility of the controls.
                    ShowHideWidget(eventArgs);
                }
                
            }
        }

        /// <summary>
        /// The widget stays visible if at least one subscribed item's control is visible. An empty
        /// result collection hides the widget.
        /// </summary>
        private void ShowHideWidget(SubscriptionEvent eventArgs)
        {
            bool widgetvisibility = false;
            if(eventArgs.ItemValueResultCollection.Count > 0)
            {
                foreach(ItemValueResult itemValue in eventArgs.ItemValueResultCollection)
                {
                    // Names with no control on this widget are skipped, and only a visible control
                    // keeps the widget shown.
                    if(_DeviceWidget.GetControl(itemValue.Name) != null)
                    {
                        if (_DeviceWidget.GetControl(itemValue.Name).Visible)
                            widgetvisibility = true;
                    }
                }
            }
            // For example, two subscribed items whose controls are both hidden leave this false,
            // so HideWidget runs.
            if (widgetvisibility)
            {
                this._DeviceWidget.Widget.ShowWidget();
            }
            else
                this._DeviceWidget.Widget.HideWidget();
        }
        #endregion
    }
}
