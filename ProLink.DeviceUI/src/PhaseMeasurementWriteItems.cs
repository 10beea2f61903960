/*
 * Writes FluidType and ProductionType edits from a property grid by deriving one OutputType code
 * from their values and writing that to the device. It then shows or hides the grid controls that
 * apply to the new fluid type. After the write, NetOilAction is forced to 0 unless the resulting
 * OutputType is 4. On success both items leave the hot set; on rejection an error box is shown and
 * the edited items are marked hot again. Other hot items are not written here.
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
	public class PhaseMeasurementWriteItems : PropertyGridWriteHotItemsOperation
	{
		public PhaseMeasurementWriteItems(IDeviceWidget AdvancePhaseMeasurementPropertyGridWidget)
			: base(AdvancePhaseMeasurementPropertyGridWidget)
		{
		}

		public override bool Execute()
		{
			ItemValueCollection hotItems = base._DeviceWidget.GetHotItems();

			if (hotItems.Count >= 1)
			{
				if (hotItems.Contains("FluidType") || hotItems.Contains("ProductionType"))
				{
					// When either of these items is modified, we want to warn the user that no matter
					// what they do to the items they are now writing, once they write these,
					// they need to write the new configuration soon so it's shown
					// on the screen properly.
					if (hotItems.Count == 1)
					{
						if (hotItems.Contains("FluidType") || ((hotItems.Count == 1 && hotItems.Contains("ProductionType")) || (hotItems.Count == 2 && hotItems.Contains("ProductionType") && hotItems.Contains("FluidType"))))
						{
							if (ProlinkMessageBox.Show(base._DeviceWidget.Context.ResourceProvider.GetString("DeathByStupidityMessage"), base._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResults.Cancel)
							{
								return false;
							}
						}
					}

					// This flag decides whether the mA input layout is shown for FluidType 0.
					bool isChannelDPrimaryInput = false;
					if (Device.IsFeatureEnabled("IsChannelDPrimaryInput"))
						isChannelDPrimaryInput = true;

					
					
					// this section applies if one or both of the configuration values has been modified but not written
					StatusCode sc = StatusCode.Bad;
					DataItem fluidTypeItem = base._DeviceWidget.GetItem("FluidType");
					DataItem productionTypeItem = base._DeviceWidget.GetItem("ProductionType");
					IProLinkControl ProductionTypeControl = base._DeviceWidget.GetControl("ProductionType");
					IProLinkControl ContractStartTimeControl = base._DeviceWidget.GetControl("ContractStartTime");
					IProLinkControl GasControl = base._DeviceWidget.GetControl("GasLayout");
					IProLinkControl WaterDensity60FControl = base._DeviceWidget.GetControl("WaterDensity60F");
					IProLinkControl DryOilDensity60FControl = base._DeviceWidget.GetControl("DryOilDensity60F");
					IProLinkControl MistAveragingPeriodControl = base._DeviceWidget.GetControl("PreMistAveragingPeriod");
					IProLinkControl MistAdjustmentDelayControl = base._DeviceWidget.GetControl("PostMistAdjustmentDelay");
					IProLinkControl mAinputControl = base._DeviceWidget.GetControl("mAinputConfigureLayout");
					IProLinkControl APIReferenceTempControl = base._DeviceWidget.GetControl("APIReferenceTemp");
					//NetOilAction
					IProLinkControl _NetOilActionPeriodControl = base._DeviceWidget.GetControl("NetOilAction");
					
					IProLinkControl NetOilActionControl = base._DeviceWidget.GetControl("NetOilActionLayout");
					//END NetOilAction

					ProLinkGroupControl _ContractPeriodGroupControl = base._DeviceWidget.GetControl("ContractPeriod") as ProLinkGroupControl;

					// If either item cannot be found, no write happens, sc stays Bad and the
					// rejection path below runs.
					if (fluidTypeItem != null && productionTypeItem != null)
					{
						// FluidType selects the OutputType code: 0 gives 2, or 4 when
						// ProductionType is nonzero; 1 gives 0; 2 gives 5; 3 gives 1, or 3 when
						// ProductionType is nonzero. Any other FluidType matches no case and
						// leaves sc Bad.
						switch (Convert.ToInt16(fluidTypeItem.Value))
						{
							case 0:
								if (Convert.ToInt16(productionTypeItem.Value) == 0)
								{
									sc = Device.Write("OutputType", 2);
								}
								else
								{
									sc = Device.Write("OutputType", 4);
								}

								// Controls are shown or hidden only after the device accepts the
								// write, so on rejection the grid keeps its previous layout.
								if (StatusCode.IsGood(sc))
								{
									base._DeviceWidget.ShowControl(ProductionTypeControl);
									base._DeviceWidget.ShowControl(NetOilActionControl);
									base._DeviceWidget.ShowControl(WaterDensity60FControl);
									base._DeviceWidget.ShowControl(DryOilDensity60FControl);
									base._DeviceWidget.ShowControl(GasControl);
									base._DeviceWidget.ShowControl(APIReferenceTempControl);
									base._DeviceWidget.HideControl(MistAveragingPeriodControl);
									base._DeviceWidget.HideControl(MistAdjustmentDelayControl);
									base._DeviceWidget.ShowControl(_ContractPeriodGroupControl);
									if (mAinputControl != null)
									{
										if (isChannelDPrimaryInput)
										{
											base._DeviceWidget.ShowControl(mAinputControl);
										}
										else
										{
											base._DeviceWidget.HideControl(mAinputControl);
										}
									}
								}
								break;
							// FluidType 1 hides every layout handled here, the contract period
							// group included.
							case 1:
								sc = Device.Write("OutputType", 0);
								if (StatusCode.IsGood(sc))
								{
									base._DeviceWidget.HideControl(ProductionTypeControl);
									base._DeviceWidget.HideControl(NetOilActionControl);
									base._DeviceWidget.HideControl(GasControl);
									base._DeviceWidget.HideControl(WaterDensity60FControl);
									base._DeviceWidget.HideControl(DryOilDensity60FControl);
									base._DeviceWidget.HideControl(APIReferenceTempControl);
									base._DeviceWidget.HideControl(mAinputControl);
									base._DeviceWidget.HideControl(MistAveragingPeriodControl);
									base._DeviceWidget.HideControl(MistAdjustmentDelayControl);
									base._DeviceWidget.HideControl(_ContractPeriodGroupControl);
								}
								break;
							// FluidType 2 shows only the mist averaging and adjustment delay
							// controls plus the contract period group.
							case 2:
								sc = Device.Write("OutputType", 5);
								if (StatusCode.IsGood(sc))
								{
									base._DeviceWidget.HideControl(ProductionTypeControl);
									base._DeviceWidget.HideControl(NetOilActionControl);
									base._DeviceWidget.HideControl(WaterDensity60FControl);
									base._DeviceWidget.HideControl(DryOilDensity60FControl);
									base._DeviceWidget.HideControl(GasControl);
									base._DeviceWidget.HideControl(APIReferenceTempControl);
									base._DeviceWidget.HideControl(mAinputControl);
									base._DeviceWidget.ShowControl(MistAveragingPeriodControl);
									base._DeviceWidget.ShowControl(MistAdjustmentDelayControl);
									base._DeviceWidget.ShowControl(_ContractPeriodGroupControl);
								}
								break;
							// FluidType 3 keeps ProductionType and the gas layout visible but
							// hides the net oil, density and API temperature controls.
							case 3:
								if (Convert.ToInt16(productionTypeItem.Value) == 0)
								{
									sc = Device.Write("OutputType", 1);
								}
								else
								{
									sc = Device.Write("OutputType", 3);
								}

								if (StatusCode.IsGood(sc))
								{
									base._DeviceWidget.ShowControl(ProductionTypeControl);
									base._DeviceWidget.HideControl(NetOilActionControl);
									base._DeviceWidget.HideControl(WaterDensity60FControl);
									base._DeviceWidget.HideControl(DryOilDensity60FControl);
									base._DeviceWidget.ShowControl(GasControl);
									base._DeviceWidget.HideControl(APIReferenceTempControl);
									base._DeviceWidget.HideControl(mAinputControl);
									base._DeviceWidget.HideControl(MistAveragingPeriodControl);
									base._DeviceWidget.HideControl(MistAdjustmentDelayControl);
									base._DeviceWidget.ShowControl(_ContractPeriodGroupControl);
								}
								break;
						}

						// This runs whenever both items were found, even after a failed write, and
						// reads back what the device now holds. Example: FluidType 0 with
						// ProductionType 1 gives OutputType 4, so NetOilAction is kept. Any other
						// code with a nonzero NetOilAction writes NetOilAction 0, and the status
						// of that write is not checked.
						ushort outputtype = Device.ReadValue<ushort>("OutputType");
						ushort netOilAction = Device.ReadValue<ushort>("NetOilAction");
						if (outputtype != 4 && netOilAction != 0)
						{
							Device.Write("NetOilAction", 0);
						}
					}

                    // Only the OutputType write decides the outcome here.
                    if (StatusCode.IsGood(sc))
					{
						base._DeviceWidget.ClearHotItem("FluidType");
						base._DeviceWidget.ClearHotItem("ProductionType");
						return true;
					}
					else
					{
						if (ProlinkMessageBox.Show(base._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"), base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand) == MessageBoxResults.OK)
						{
							// Value rejected (hopefully with a message for the user) - 
							// make sure the "hot" icon for these two controls are 
							// visible so the user sees that something was wrong.
							if (hotItems.Contains("FluidType"))
							{
								base._DeviceWidget.SetHotItem("FluidType");
							}
							if (hotItems.Contains("ProductionType"))
							{
								base._DeviceWidget.SetHotItem("ProductionType");
							}
							return false;
						}
					}
				}
			}
			// Reached when nothing is hot or when neither FluidType nor ProductionType is among
			// the hot items.
			return true;
		}
	}
}
