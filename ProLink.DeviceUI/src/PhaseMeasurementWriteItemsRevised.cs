/*
 * Writes a phase measurement widget's pending changes. When FluidType or ProductionType is among
 * them, it maps the pair to an OutputType code and shows or hides the controls that fit the chosen
 * fluid. After a yes/no confirmation it writes OutputType, then the remaining hot items through
 * the widget, and in simulation or offline mode also writes FluidType and ProductionType directly.
 * A failed write puts the fluid items back in the hot set and shows the rejection message; success
 * starts a refresh. It returns false on No or on any failed write, and true otherwise, including
 * when nothing was pending.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ProLink.DeviceUI
{
    /// <class>PhaseMeasurementWriteItemsRevised</class>
    /// <description>
    /// This class is used to perform write operartion for control writes.
    /// </description>
    /// <notes>
    /// N/A
    /// </notes>
    public class PhaseMeasurementWriteItemsRevised : OperationBase
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="phaseMeasurementWriteItemsRevised"></param>
        public PhaseMeasurementWriteItemsRevised(IDeviceWidget phaseMeasurementWriteItemsRevised) : base(phaseMeasurementWriteItemsRevised)
        {

        }

        /// <summary>
        /// Write and refresh of control items after a Async Operation
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ExecuteAsync()
        {
            // Fetched once here; every later membership test uses this collection, so clearing a
            // hot item further down does not change their results.
            ItemValueCollection valueCollection = _DeviceWidget.GetHotItems();
            bool isFluidTypeHot = false;
            bool isProductionTypeHot = false;
            // Starts Good, and no write happens before the switch, so every IsGood check inside
            // the cases passes.
            StatusCode status = StatusCode.Good;
            DataItem fluidtype = null;
            DataItem prodctiontype = null;
            // OutputType code sent to the device. It stays 0 when either item is missing or the
            // fluid code is outside 0 to 4, and that 0 is still written if either item was hot.
            int outputvalue = 0;

            if (valueCollection.Contains("FluidType"))
            {
                isFluidTypeHot = true;
            }
            if (valueCollection.Contains("ProductionType"))
            {
                isProductionTypeHot = true;
            }

            // Visibility is adjusted only when a fluid item is pending; otherwise no OutputType
            // write follows.
            if (isProductionTypeHot || isFluidTypeHot)
            {
                // Channel D as primary input decides whether the mA input layout is shown for
                // fluid codes 0 and 4; the other codes hide it.
                bool ischannalDInput = false;
                if (Device.IsFeatureEnabled("IsChannelDPrimaryInput"))
                {
                    ischannalDInput = true;
                }

                // Controls are looked up by name; the group and static-text lookups use as-casts,
                // which give null when the control has another type.
                fluidtype = _DeviceWidget.GetItem("FluidType");
                prodctiontype = _DeviceWidget.GetItem("ProductionType");
                IProLinkControl prodType = _DeviceWidget.GetControl("ProductionType");
                IProLinkControl CnracttimePeriod = _DeviceWidget.GetControl("ContractStartTime");
                IProLinkControl OilAction = _DeviceWidget.GetControl("NetOilActionLayout");
                IProLinkControl GasState = _DeviceWidget.GetControl("GasLayout");
                IProLinkControl WaterDensity60F = _DeviceWidget.GetControl("WaterDensity60F");
                IProLinkControl DryOilDensity60F = _DeviceWidget.GetControl("DryOilDensity60F");
                IProLinkControl ProcessAveragingPeriod = _DeviceWidget.GetControl("PreMistAveragingPeriod");
                IProLinkControl ProcessPhaseOutput = _DeviceWidget.GetControl("PostMistAdjustmentDelay");
                IProLinkControl mAinputlayout = _DeviceWidget.GetControl("mAinputConfigureLayout");
                IProLinkControl APIRefTemp = _DeviceWidget.GetControl("APIReferenceTemp");
                IProLinkControl NetOilAction = _DeviceWidget.GetControl("NetOilAction");
                ProLinkGroupControl ContractPeriodCopy = _DeviceWidget.GetControl("ContractPeriod") as ProLinkGroupControl;
                ProLinkGroupControl AverageReportingInterval = _DeviceWidget.GetControl("AverageReportingInterval") as ProLinkGroupControl;
                ProLinkGroupControl shrinkageFactorLayout = _DeviceWidget.GetControl("SFControl") as ProLinkGroupControl;
                ProLinkStaticTextBlock shrinkageFactorStaticText = _DeviceWidget.GetControl("ShrinkageFactorStaticText") as ProLinkStaticTextBlock;
                IProLinkControl shrinkageconvertfactor = _DeviceWidget.GetControl("ShrinkageFactorStaticText");
                // Both items are needed because codes 0 and 3 derive the output code from the
                // production type as well.
                if (fluidtype != null && prodctiontype != null)
                {
                    // Convert.ToInt16 on a null value gives 0, so a missing fluid value takes the
                    // first case; non-numeric text throws.
                    switch (Convert.ToInt16(fluidtype.Value))
                    {
                        case 0:
                            // Fluid code 0 gives output 2 with production code 0 and 4 with any
                            // other production code. This case shows the oil, water, dry-oil
                            // density, gas and API controls and hides the two process timing
                            // controls.
                            outputvalue = Convert.ToInt16(prodctiontype.Value) == 0 ? 2 : 4;
                            if (StatusCode.IsGood(status))
                            {
                                _DeviceWidget.ShowControl(prodType);
                                _DeviceWidget.ShowControl(OilAction);
                                _DeviceWidget.ShowControl(WaterDensity60F);
                                _DeviceWidget.ShowControl(DryOilDensity60F);
                                _DeviceWidget.ShowControl(GasState);
                                _DeviceWidget.ShowControl(APIRefTemp);
                                _DeviceWidget.HideControl(ProcessAveragingPeriod);
                                _DeviceWidget.HideControl(ProcessPhaseOutput);
                                _DeviceWidget.ShowControl(AverageReportingInterval);
                                _DeviceWidget.ShowControl(ContractPeriodCopy);
                                _DeviceWidget.ShowControl(shrinkageFactorLayout);

                                if (mAinputlayout != null)
                                {
                                    if (ischannalDInput)
                                    {
                                        _DeviceWidget.ShowControl(mAinputlayout);
                                    }
                                    else
                                    {
                                        _DeviceWidget.HideControl(mAinputlayout);
                                    }
                                }
                                // The shrinkage factor items and their note follow a device
                                // feature, independent of the fluid choice.
                                if (Device.IsFeatureEnabled("IsShrinkageFactorCoilEnabled"))
                                {
                                    _DeviceWidget.ShowItem("ShrinkageFactor");
                                    _DeviceWidget.ShowItem("MeterFactorForShrinkage");
                                    _DeviceWidget.ShowControl(shrinkageFactorStaticText);
                                }
                                else
                                {
                                    _DeviceWidget.HideItem("ShrinkageFactor");
                                    _DeviceWidget.HideItem("MeterFactorForShrinkage");
                                    _DeviceWidget.HideControl(shrinkageFactorStaticText);
                                }
                            }
                            break;

                        case 1:
                            // Fluid code 1 gives output 0 and hides every fluid-specific control,
                            // including the reporting interval and contract period; the shrinkage
                            // layout is left as it was.
                            outputvalue = 0;
                            if (StatusCode.IsGood(status))
                            {
                                _DeviceWidget.HideControl(prodType);
                                _DeviceWidget.HideControl(OilAction);
                                _DeviceWidget.HideControl(GasState);
                                _DeviceWidget.HideControl(WaterDensity60F);
                                _DeviceWidget.HideControl(DryOilDensity60F);
                                _DeviceWidget.HideControl(APIRefTemp);
                                _DeviceWidget.HideControl(mAinputlayout);
                                _DeviceWidget.HideControl(ProcessAveragingPeriod);
                                _DeviceWidget.HideControl(ProcessPhaseOutput);
                                _DeviceWidget.HideControl(AverageReportingInterval);
                                _DeviceWidget.HideControl(ContractPeriodCopy);
                            }
                            break;

                        case 2:
                            // Fluid code 2 gives output 5 and is the only case that shows the
                            // process averaging period and post-adjustment delay controls.
                            outputvalue = 5;
                            if (StatusCode.IsGood(status))
                            {
                                _DeviceWidget.HideControl(prodType);
                                _DeviceWidget.HideControl(OilAction);
                                _DeviceWidget.HideControl(WaterDensity60F);
                                _DeviceWidget.HideControl(DryOilDensity60F);
                                _DeviceWidget.HideControl(GasState);
                                _DeviceWidget.HideControl(APIRefTemp);
                                _DeviceWidget.HideControl(mAinputlayout);
                                _DeviceWidget.ShowControl(ProcessAveragingPeriod);
                                _DeviceWidget.ShowControl(ProcessPhaseOutput);
                                _DeviceWidget.ShowControl(AverageReportingInterval);
                                _DeviceWidget.ShowControl(ContractPeriodCopy);
                            }
                            break;

                        case 3:
                            // Fluid code 3 gives 1 with production code 0 and 3 otherwise; for
                            // example, fluid 3 with production 2 sends 3. Production type and gas
                            // state are shown, and the oil and density controls are hidden.
                            outputvalue = Convert.ToInt16(prodctiontype.Value) == 0 ? 1 : 3;
                            if (StatusCode.IsGood(status))
                            {
                                _DeviceWidget.ShowControl(prodType);
                                _DeviceWidget.HideControl(OilAction);
                                _DeviceWidget.HideControl(WaterDensity60F);
                                _DeviceWidget.HideControl(DryOilDensity60F);
                                _DeviceWidget.ShowControl(GasState);
                                _DeviceWidget.HideControl(APIRefTemp);
                                _DeviceWidget.HideControl(mAinputlayout);
                                _DeviceWidget.HideControl(ProcessAveragingPeriod);
                                _DeviceWidget.HideControl(ProcessPhaseOutput);
                                _DeviceWidget.ShowControl(AverageReportingInterval);
                                _DeviceWidget.ShowControl(ContractPeriodCopy);
                            }
                            break;

                        case 4:
                            // Fluid code 4 gives output 6; it matches code 0 except that
                            // production type and oil action are hidden.
                            outputvalue = 6;
                            if (StatusCode.IsGood(status))
                            {
                                _DeviceWidget.HideControl(prodType);
                                _DeviceWidget.HideControl(OilAction);
                                _DeviceWidget.ShowControl(WaterDensity60F);
                                _DeviceWidget.ShowControl(DryOilDensity60F);
                                _DeviceWidget.ShowControl(GasState);
                                _DeviceWidget.ShowControl(APIRefTemp);
                                _DeviceWidget.HideControl(ProcessAveragingPeriod);
                                _DeviceWidget.HideControl(ProcessPhaseOutput);
                                _DeviceWidget.ShowControl(AverageReportingInterval);
                                _DeviceWidget.ShowControl(ContractPeriodCopy);
                                _DeviceWidget.ShowControl(shrinkageFactorLayout);
                                if (mAinputlayout != null)
                                {
                                    if (ischannalDInput)
                                    {
                                        _DeviceWidget.ShowControl(mAinputlayout);
                                    }
                                    else
                                    {
                                        _DeviceWidget.HideControl(mAinputlayout);
                                    }
                                }
                                if (Device.IsFeatureEnabled("IsShrinkageFactorCoilEnabled"))
                                {
                                    _DeviceWidget.ShowItem("ShrinkageFactor");
                                    _DeviceWidget.ShowItem("MeterFactorForShrinkage");
                                    _DeviceWidget.ShowControl(shrinkageFactorStaticText);
                                }
                                else
                                {
                                    _DeviceWidget.HideItem("ShrinkageFactor");
                                    _DeviceWidget.HideItem("MeterFactorForShrinkage");
                                    _DeviceWidget.HideControl(shrinkageFactorStaticText);
                                }
                            }
                            break;

                        // Any other fluid code changes no visibility and leaves the output code at
                        // 0.
                        default:
                            break;
                    }
                }
            }
            // Any pending item, not only the fluid pair, triggers the confirmation. Answering No
            // returns false with nothing written and every item still hot.
            if (valueCollection.Count >= 1)
            {
                var confirmationMessageStatus = await ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("DeathByStupidityMessage"),
                    _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Question);

                if (confirmationMessageStatus == MessageBoxResults.No)
                {
                    return false;
                }

                if (valueCollection.Contains("FluidType") || valueCollection.Contains("ProductionType"))
                {
                    // OutputType is written before the other hot items. On success the local flags
                    // drop, so a later failure will not put the fluid items back in the hot set.
                    status = Device.Write("OutputType", outputvalue);
                    if (StatusCode.IsGood(status))
                    {
                        isFluidTypeHot = false;
                        isProductionTypeHot = false;
                    }
                }
                else
                {
                    // With no fluid change, the outcome rests on the bulk write alone.
                    status = StatusCode.Good;
                }
                // FluidType leaves the hot set before the bulk write, so WriteHotItems does not
                // send it; ProductionType stays hot and is sent with the rest.
                _DeviceWidget.ClearHotItem("FluidType");
                StatusCode response = _DeviceWidget.WriteHotItems();

                // Simulated or offline devices also get both user values written directly. The
                // second write overwrites status, so from here on only the ProductionType result
                // counts.
                if ((Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")) && fluidtype != null && prodctiontype != null)
                {
                    status = Device.Write("FluidType", fluidtype.UserValue);
                    status = Device.Write("ProductionType", prodctiontype.UserValue);
                }

                // Items are re-marked hot only while their flag is still set, that is when the
                // OutputType write failed and status is still bad, so the user can send them
                // again.
                if (!StatusCode.IsGood(status))
                {
                    if (isFluidTypeHot)
                    {
                        _DeviceWidget.SetHotItem("FluidType");
                    }
                    if (isProductionTypeHot)
                    {
                        _DeviceWidget.SetHotItem("ProductionType");
                    }
                }

                // Either a failed bulk write or a failed fluid write shows the rejection text, the
                // device's write-protection message and the current time in upper case, formatted
                // with the app's localDateTimeFormate resource. It then returns false without
                // refreshing.
                if (!(StatusCode.IsGood(response)) || !(StatusCode.IsGood(status)))
                {
                    await ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                        _DeviceWidget.Context.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(Xamarin.Forms.Application.Current.Resources["localDateTimeFormate"].ToString()).ToUpper(),
                        _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error);
                    return false;
                }
                // The refresh is started without being awaited, so true is returned while it may
                // still be running.
                _DeviceWidget.RefreshAsync();
            }
            // Also reached when nothing was pending, in which case nothing is written.
            return true;
        }
    }
}
