/*
 * Switches which inline calibration check parameters the widget shows, based on the device's
 * "Fluid" value, whether the "ED" or "API" feature is enabled, and a software revision of at least
 * 17. After each item read and each subscription event, the base handling runs first.
 * HideShowParameters then re-applies the show and hide pattern, so the layout follows the latest
 * "Fluid" device value.
 */
using System;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using NLog;

namespace ProLink.Density
{
	internal class InlineCalibrationCheckMediator : WidgetMediatorBase
	{
		public InlineCalibrationCheckMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
			: base(name, dataConfiguration, widgetDefinition)
		{
		}
		
		public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
		{
			base.AfterReadItems(source, eventArgs);
			HideShowParameters();
		}
		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
		{
			base.AfterSubscribe(sender, eventArgs);
			HideShowParameters();
		}
		
		/// <summary>
		/// The branches are tested in order and only the first match acts, so "ED" wins over "API".
		/// When both features are enabled, the API branches never run. A fluid value of 0 brings up
		/// the water-density and reference-temperature set. A fluid value of 1 brings up the curve
		/// and lab-density set under ED, or the API reference set under API. If nothing matches,
		/// every item keeps its previous visibility. For example, a revision of 16 or a fluid value
		/// of 2 changes nothing.
		/// </summary>
		public void HideShowParameters()
		{
			ProLink.Core.Client.DataItem fluidItem = base._DeviceWidget.GetItem("Fluid");
			// A missing "Fluid" item or a null DeviceValue skips the whole pass.
			if((fluidItem != null) && (fluidItem.DeviceValue != null))
			{
			if(Convert.ToInt16(fluidItem.DeviceValue) == 0 && base.Device.IsFeatureEnabled("ED") && base.Device.Identity.SoftwareRevision >= 17)
			{
			_DeviceWidget.HideItem("ActiveCalculationCurve");
			_DeviceWidget.HideItem("CurveNRefTemp");
			_DeviceWidget.HideItem("LabDensity");
			_DeviceWidget.HideItem("CMReferredDensity");
			_DeviceWidget.HideItem("EDConcentration");
			_DeviceWidget.ShowItem("WaterDensity");
			_DeviceWidget.ShowItem("ReferenceTemp");
			_DeviceWidget.ShowItem("LineDensityInlineCheck");
			_DeviceWidget.ShowItem("APIRefPressInlineCheck");
			}
			else if(Convert.ToInt32(fluidItem.DeviceValue) == 1 && base.Device.IsFeatureEnabled("ED") && base.Device.Identity.SoftwareRevision >= 17)
			{
			// Fluid 1 with ED is the mirror of the first branch: the four inline-check items are
			// hidden and the five curve items are shown.
			_DeviceWidget.HideItem("WaterDensity");
			_DeviceWidget.HideItem("APIRefPressInlineCheck");
			_DeviceWidget.HideItem("ReferenceTemp");
			_DeviceWidget.HideItem("LineDensityInlineCheck");
			_DeviceWidget.ShowItem("ActiveCalculationCurve");
			_DeviceWidget.ShowItem("CurveNRefTemp");
			_DeviceWidget.ShowItem("LabDensity");
			_DeviceWidget.ShowItem("CMReferredDensity");
			_DeviceWidget.ShowItem("EDConcentration");
			}
			else if(Convert.ToInt32(fluidItem.DeviceValue) == 0 && base.Device.IsFeatureEnabled("API") && base.Device.Identity.SoftwareRevision >= 17)
			{
			// This branch is reached only when ED is off, because every ED device with fluid 0
			// took the first branch.
			_DeviceWidget.HideItem("APIReferenceTemp");
			_DeviceWidget.HideItem("SNS_APIRefPress");
			_DeviceWidget.HideItem("LabDensity");
			_DeviceWidget.HideItem("TempAPICorrectedDensity");
			_DeviceWidget.ShowItem("LineDensityInlineCheck");
			_DeviceWidget.ShowItem("WaterDensity");
			_DeviceWidget.ShowItem("APIRefPressInlineCheck");
			_DeviceWidget.ShowItem("ReferenceTemp");
			}
			else if(Convert.ToInt32(fluidItem.DeviceValue) == 1 && base.Device.IsFeatureEnabled("API") && base.Device.Identity.SoftwareRevision >= 17)
			{
			_DeviceWidget.ShowItem("APIReferenceTemp");
			_DeviceWidget.ShowItem("SNS_APIRefPress");
			_DeviceWidget.ShowItem("LabDensity");
			_DeviceWidget.ShowItem("TempAPICorrectedDensity");
			_DeviceWidget.HideItem("LineDensityInlineCheck");
			_DeviceWidget.HideItem("WaterDensity");
			_DeviceWidget.HideItem("APIRefPressInlineCheck");
			_DeviceWidget.HideItem("ReferenceTemp");
			}
			else if(base.Device.Identity.SoftwareRevision >= 17 && !base.Device.IsFeatureEnabled("API") && !base.Device.IsFeatureEnabled("ED") && Convert.ToInt32(fluidItem.DeviceValue) == 1)
			{
				// With neither ED nor API enabled, fluid 1 only shows these four items and hides
				// nothing. Fluid 0 without either feature matches no branch.
				_DeviceWidget.ShowItem("WaterDensity");
				_DeviceWidget.ShowItem("ReferenceTemp");
				_DeviceWidget.ShowItem("APIRefPressInlineCheck");
				_DeviceWidget.ShowItem("LineDensityInlineCheck");
			}
			}
		}
	}
}
