/*
 * Derives an OutputType code from the FluidType and ProductionType values, then, after one
 * confirmation, writes it to the device in a single write followed by a batch write of the
 * remaining hot items. Execute works in stages: detect which of the two items are hot, derive the
 * code from their values, then confirm, write and report. In simulation or offline mode the two
 * items are also written directly. A failure marks the edited items hot again and shows an error
 * box; success starts an asynchronous refresh of the widget.
 */
using System;
using System.Windows;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
	/// <summary>
	/// This function is structured differently than other write operations to correctly
	/// Rewrite OutputType value in one MODBUS transaction (when FluidType or ProductionType values have been changed)
	/// Updated From PhaseMeasurementWriteItems
	/// </summary>
	public class PhaseMeasurementWriteItems_Revised : OperationBase
	{
		public PhaseMeasurementWriteItems_Revised(IDeviceWidget PhaseMeasurementWriteItems_Revised) : base(PhaseMeasurementWriteItems_Revised)
		{
		}

		public override bool Execute()
		{
			ItemValueCollection hotItems = _DeviceWidget.GetHotItems();

			// These flags record which of the two items were edited. They are cleared after a
			// successful OutputType write, and on failure they decide which items are marked hot
			// again.
			bool FluidTypeItemChanged = false;
			bool ProductionTypeItemChanged = false;

			StatusCode sc = StatusCode.Bad;
			DataItem fluidTypeItem = null;
			DataItem productionTypeItem = null;
			// The code stays 0 when neither item is hot, when either item is missing, or when
			// FluidType is outside 0 to 4. In the last two cases 0 is what the OutputType write
			// sends.
			int OuputType = 0;

			if (hotItems.Contains("FluidType"))
			{
				FluidTypeItemChanged = true;
			}
			if (hotItems.Contains("ProductionType"))
			{
				ProductionTypeItemChanged = true;
			}

			if (ProductionTypeItemChanged || FluidTypeItemChanged)
			{
				// This flag decides whether the mA input layout is shown in the FluidType 0 and 4
				// layouts.
				bool isChannelDPrimaryInput = false;
				if (Device.IsFeatureEnabled("IsChannelDPrimaryInput"))
				{
					isChannelDPrimaryInput = true;
				}

				

				fluidTypeItem = _DeviceWidget.GetItem("FluidType");
				productionTypeItem = _DeviceWidget.GetItem("ProductionType");
				IProLinkControl ProductionTypeControl = _DeviceWidget.GetControl("ProductionType");
				IProLinkControl ContractStartTimeControl = _DeviceWidget.GetControl("ContractStartTime");
				IProLinkControl NetOilActionControl = _DeviceWidget.GetControl("NetOilActionLayout");
				IProLinkControl GasControl = _DeviceWidget.GetControl("GasLayout");
				IProLinkControl WaterDensity60FControl = _DeviceWidget.GetControl("WaterDensity60F");
				IProLinkControl DryOilDensity60FControl = _DeviceWidget.GetControl("DryOilDensity60F");
				IProLinkControl MistAveragingPeriodControl = _DeviceWidget.GetControl("PreMistAveragingPeriod");
				IProLinkControl MistAdjustmentDelayControl = _DeviceWidget.GetControl("PostMistAdjustmentDelay");
				IProLinkControl mAinputControl = _DeviceWidget.GetControl("mAinputConfigureLayout");
				IProLinkControl APIReferenceTempControl = _DeviceWidget.GetControl("APIReferenceTemp");
				// NetOilAction
				IProLinkControl _NetOilActionPeriodControl = _DeviceWidget.GetControl("NetOilAction");
				ProLinkGroupControl _ContractPeriodGroupControl = _DeviceWidget.GetControl("ContractPeriod") as ProLinkGroupControl;
				// The shrinkage factor group and label are used only by the FluidType 0 and 4
				// layouts.
				ProLinkGroupControl sfGroupControl = _DeviceWidget.GetControl("SFControl") as ProLinkGroupControl;
				ProLinkStaticTextBlock shrinkageFactorStaticText = _DeviceWidget.GetControl("ShrinkageFactorStaticText") as ProLinkStaticTextBlock;
				IProLinkControl _shrinkageFactorStaticTextEGU = _DeviceWidget.GetControl("ShrinkageFactorStaticText");

				if (fluidTypeItem != null && productionTypeItem != null)
				{
					// FluidType maps to a code: 0 gives 2, or 4 when ProductionType is nonzero; 1
					// gives 0; 2 gives 5; 3 gives 1, or 3 when ProductionType is nonzero; 4 gives
					// 6. Example: FluidType 3 with ProductionType 2 gives 3.
					switch (Convert.ToInt16(fluidTypeItem.Value))
					{
						case 0:
							if (Convert.ToInt16(productionTypeItem.Value) == 0)
							{
								OuputType = 2;
							}
							else
							{
								OuputType = 4;
							}

							if (StatusCode.IsGood(sc))
							{
								_DeviceWidget.ShowControl(ProductionTypeControl);
								_DeviceWidget.ShowControl(NetOilActionControl);
								_DeviceWidget.ShowControl(WaterDensity60FControl);
								_DeviceWidget.ShowControl(DryOilDensity60FControl);
								_DeviceWidget.ShowControl(GasControl);
								_DeviceWidget.ShowControl(APIReferenceTempControl);
								_DeviceWidget.HideControl(MistAveragingPeriodControl);
								_DeviceWidget.HideControl(MistAdjustmentDelayControl);
								_DeviceWidget.ShowControl(_ContractPeriodGroupControl);
								_DeviceWidget.ShowControl(sfGroupControl);
								if (mAinputControl != null)
								{
									if (isChannelDPrimaryInput == true)
									{
										_DeviceWidget.ShowControl(mAinputControl);
									}
									else
									{
										_DeviceWidget.HideControl(mAinputControl);
									}
								}

								// The shrinkage factor items and their label are shown only when
								// this device feature is enabled.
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
							OuputType = 0;
							if (StatusCode.IsGood(sc))
							{
								_DeviceWidget.HideControl(ProductionTypeControl);
								_DeviceWidget.HideControl(NetOilActionControl);
								_DeviceWidget.HideControl(GasControl);
								_DeviceWidget.HideControl(WaterDensity60FControl);
								_DeviceWidget.HideControl(DryOilDensity60FControl);
								_DeviceWidget.HideControl(APIReferenceTempControl);
								_DeviceWidget.HideControl(mAinputControl);
								_DeviceWidget.HideControl(MistAveragingPeriodControl);
								_DeviceWidget.HideControl(MistAdjustmentDelayControl);
								_DeviceWidget.HideControl(_ContractPeriodGroupControl);
							}
							break;

						case 2:
							OuputType = 5;
							if (StatusCode.IsGood(sc))
							{
								_DeviceWidget.HideControl(ProductionTypeControl);
								_DeviceWidget.HideControl(NetOilActionControl);
								_DeviceWidget.HideControl(WaterDensity60FControl);
								_DeviceWidget.HideControl(DryOilDensity60FControl);
								_DeviceWidget.HideControl(GasControl);
								_DeviceWidget.HideControl(APIReferenceTempControl);
								_DeviceWidget.HideControl(mAinputControl);
								_DeviceWidget.ShowControl(MistAveragingPeriodControl);
								_DeviceWidget.ShowControl(MistAdjustmentDelayControl);
								_DeviceWidget.ShowControl(_ContractPeriodGroupControl);
							}
							break;

						case 3:
							if (Convert.ToInt16(productionTypeItem.Value) == 0)
							{
								OuputType = 1;
							}
							else
							{
								OuputType = 3;
							}
							if (StatusCode.IsGood(sc))
							{
								_DeviceWidget.ShowControl(ProductionTypeControl);
								_DeviceWidget.HideControl(NetOilActionControl);
								_DeviceWidget.HideControl(WaterDensity60FControl);
								_DeviceWidget.HideControl(DryOilDensity60FControl);
								_DeviceWidget.ShowControl(GasControl);
								_DeviceWidget.HideControl(APIReferenceTempControl);
								_DeviceWidget.HideControl(mAinputControl);
								_DeviceWidget.HideControl(MistAveragingPeriodControl);
								_DeviceWidget.HideControl(MistAdjustmentDelayControl);
								_DeviceWidget.ShowControl(_ContractPeriodGroupControl);
							}
							break;

						// FluidType 4 maps to 6 and shares the density, gas, API temperature and
						// shrinkage controls of FluidType 0, but hides ProductionType and net oil.
						case 4:
							OuputType = 6;
							if (StatusCode.IsGood(sc))
							{
								_DeviceWidget.HideControl(ProductionTypeControl);
								_DeviceWidget.HideControl(NetOilActionControl);
								_DeviceWidget.ShowControl(WaterDensity60FControl);
								_DeviceWidget.ShowControl(DryOilDensity60FControl);
								_DeviceWidget.ShowControl(GasControl);
								_DeviceWidget.ShowControl(APIReferenceTempControl);
								_DeviceWidget.HideControl(MistAveragingPeriodControl);
								_DeviceWidget.HideControl(MistAdjustmentDelayControl);
								_DeviceWidget.ShowControl(_ContractPeriodGroupControl);
								_DeviceWidget.ShowControl(sfGroupControl);
								if (mAinputControl != null)
								{
									if (isChannelDPrimaryInput == true)
									{
										_DeviceWidget.ShowControl(mAinputControl);
									}
									else
									{
										_DeviceWidget.HideControl(mAinputControl);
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
					}										
				}
			}

			StatusCode sc2 = StatusCode.Bad;
			IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

			// Writes happen only if something is hot and the user confirms. Cancel returns false
			// with nothing written, and with no hot items the method returns true without touching
			// the device.
			if (hotItems.Count >= 1)
			{
				if (ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("DeathByStupidityMessage"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResults.Cancel)
				{
					return false;
				}

				if (hotItems.Contains("FluidType") || hotItems.Contains("ProductionType"))
				{
					// The derived code goes out in a single write. When neither item is hot, sc2
					// is treated as Good, so only the batch write can fail.
					sc2 = Device.Write("OutputType", OuputType);

					if (StatusCode.IsGood(sc2))
					{
						FluidTypeItemChanged = false;
						ProductionTypeItemChanged = false;
					}
				}
				else
				{
					sc2 = StatusCode.Good;
				}
				
				// FluidType is removed from the hot set before the batch write, so WriteHotItems
				// sends the remaining hot items, which still include ProductionType if it was
				// edited.
				_DeviceWidget.ClearHotItem("FluidType");

				//NetOilAction
				StatusCode txSC2 = _DeviceWidget.WriteHotItems();

				// for simulation mode
				if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
				{
					// In these modes the user values of the two items are also written directly.
					// sc2 then holds the status of the last of these writes instead of the
					// OutputType status.
					if (fluidTypeItem != null && fluidTypeItem.UserValue != null)
					{
						sc2 = Device.Write("FluidType", fluidTypeItem.UserValue);
					}
					if (productionTypeItem != null && productionTypeItem.UserValue != null)
					{
						sc2 = Device.Write("ProductionType", productionTypeItem.UserValue);
					}
				}
				// END simMode

				if (!(StatusCode.IsGood(sc2)))
				{
					// The flags were cleared only after OutputType was accepted, so a rejected
					// OutputType write leaves both flags as detected and every edited item is
					// marked hot again.
					if (FluidTypeItemChanged)
					{
						_DeviceWidget.SetHotItem("FluidType");
					}
					if (ProductionTypeItemChanged)
					{
						_DeviceWidget.SetHotItem("ProductionType");
					}
				}

				// The unit is read after all writes, so the control's visibility follows what the
				// device reports now.
				int densityUnitCode = Device.ReadValue<int>("DensityUnitCode");
				IProLinkControl SGUComparedtoWaterControl = _DeviceWidget.GetControl("SGUComparedtoWater") ;
				if (SGUComparedtoWaterControl != null)
				{
					SGUComparedtoWaterControl.Visible = densityUnitCode == 90; // 90 = SGU
				}

                // If either the batch write or sc2 failed, one error box with the write protection
                // message and the current time is shown and false is returned without a refresh.
                if (!(StatusCode.IsGood(txSC2)) || !(StatusCode.IsGood(sc2)))
                {
                    ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    return false;
				}
				else
				{
					// The widget reloads only after every write was accepted.
					_DeviceWidget.RefreshAsync();
				}
			}
			return true;
		}
	}
}
