/*
 * Keeps the feature status controls and the "Features" group in step with the features the
 * connected device reports. The constructor fills a map from control name to FeatureKey mask.
 * EnableFeatures runs after subscription setup, after subscribe and after every device value
 * change. For device type 40 it reads the ED and API feature flags. For other devices it tests
 * each mask against the FeatureKeyCode value. The group is shown when at least one control was
 * made visible or given a status, and hidden otherwise.
 */
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
	public class MeterInfoMediator : WidgetMediatorBase
	{
		/// <summary>
		/// Scratch reference that each control lookup in EnableFeatures overwrites; no value
		/// carries between calls.
		/// </summary>
		private IProLinkStatusControl _StatusControl;

		/// <summary>
		/// Keys must match control names in the widget, and each key can be added once, since
		/// Dictionary.Add throws on a duplicate.
		/// </summary>
		private Dictionary<string, FeatureKey> _featureKeyCodeItems = new Dictionary<string, FeatureKey>();

		public MeterInfoMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
			: base(name, dataConfiguration, widgetDefinition)
		{
			_featureKeyCodeItems.Add("ConcentrationMeasurementFeature", FeatureKey.FK_CONC_MEAS);
			_featureKeyCodeItems.Add("PetroleumMeasurementFeature", FeatureKey.FK_PETRO_MEAS);
			_featureKeyCodeItems.Add("PIDFunctionBlock", FeatureKey.FK_TOT_ADV_PIDFB);
			_featureKeyCodeItems.Add("DiscreteBatchFeature", FeatureKey.FK_DISCRETE_BATCH_CONT);
			_featureKeyCodeItems.Add("MeterVerificationFeature", FeatureKey.FK_METER_VERIFY);
			_featureKeyCodeItems.Add("NOCFeature", FeatureKey.FK_NOC);
			_featureKeyCodeItems.Add("FrequencyInputOnlyFeature", FeatureKey.FK_FREQ_INPUT_ONLY);
			_featureKeyCodeItems.Add("TMRFeature", FeatureKey.FK_PII_CID);
			// Without this license the marine entry is never added, so EnableFeatures never
			// touches that control and its visibility stays as the widget defines it.
			if (dataConfiguration.Context.LicenseService.IsValid("VelledexService"))
			{
				_featureKeyCodeItems.Add("MarineBunkeringFeature", FeatureKey.FK_MARINE);
			}
			_featureKeyCodeItems.Add("CustodyTransferFeature", FeatureKey.FK_CUSTODY);
		}

		public override void InitializeSubscription()
		{
			base.InitializeSubscription();
			EnableFeatures();
		}

		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);
			// Runs on any device value change, not only FeatureKeyCode, so every control is
			// re-evaluated each time.
			EnableFeatures();
		}

		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
		{
			base.AfterSubscribe(sender, eventArgs);
			EnableFeatures();
		}

		private void EnableFeatures()
		{
			// Becomes true once any control is shown, and decides the group's visibility at the
			// end.
			bool isFeatureShow = false;
			// Type 40 uses the ED/API feature flags instead of FeatureKeyCode bits. A missing
			// control is skipped.
			if (((Device)((WidgetOperationBase)this).Device).Identity.DeviceTypeCode == 40)
			{
				bool isEDEnabled = ((WidgetOperationBase)this).Device.IsFeatureEnabled("ED");
				bool isAPIEnabled = ((WidgetOperationBase)this).Device.IsFeatureEnabled("API");
				// The cast yields null when the control is absent or is not a status control, and
				// then that control is skipped.
				_StatusControl = _DeviceWidget.GetControl("ConcentrationMeasurementFeatureForCP") as IProLinkStatusControl;
				if (isEDEnabled)
				{
					if (_StatusControl != null)
					{
						_StatusControl.SetStatus("True");
						((IProLinkControl)_StatusControl).Visible = true;
						isFeatureShow = true;
					}
				}
				else if (_StatusControl != null)
				{
					((IProLinkControl)_StatusControl).Visible = false;
				}
				// When API is enabled this control only gets its status set, and its Visible value
				// is left unchanged.
				_StatusControl = _DeviceWidget.GetControl("PetroleumMeasurementFeatureForCP") as IProLinkStatusControl;
				if (isAPIEnabled)
				{
					if (_StatusControl != null)
					{
						_StatusControl.SetStatus("True");
						isFeatureShow = true;
					}
				}
				else if (_StatusControl != null)
				{
					((IProLinkControl)_StatusControl).Visible = false;
				}
				if (isFeatureShow)
				{
					_DeviceWidget.ShowGroup("Features");
				}
				else
				{
					_DeviceWidget.HideGroup("Features");
				}
			}
			else
			{
				object value = null;
				// When the configuration has no FeatureKeyCode tag, or the read returns null, no
				// control changes, isFeatureShow stays false and the group is hidden.
				NDDADataItemDefinition itemDefinition = ((Device)((WidgetOperationBase)this).Device).NDDADeviceConfiguration.GetDataItemTag("FeatureKeyCode");
				if (itemDefinition != null)
				{
					((WidgetOperationBase)this).Device.Read("FeatureKeyCode", out value);
					if (value != null)
					{
						uint feature = ((WidgetOperationBase)this).Device.ReadValue<uint>("FeatureKeyCode");
						foreach (string key in _featureKeyCodeItems.Keys)
						{
							FeatureKey featureKeyCode = _featureKeyCodeItems[key];
							_StatusControl = _DeviceWidget.GetControl(key) as IProLinkStatusControl;
							if (_StatusControl != null)
							{
								// A feature counts only when all bits of its mask are set. For
								// example, mask 0b0110 against 0b0100 fails, and against 0b1110 it
								// passes.
								if ((feature & (uint)featureKeyCode) == (uint)featureKeyCode)
								{
									_StatusControl.SetStatus("True");
									bool wasFeatureShow = isFeatureShow;
									isFeatureShow = true;
									((IProLinkControl)_StatusControl).Visible = true;
									// Meter verification is hidden unless an enhanced core, an 8XX
									// device, or simulation/offline is present. This restores
									// isFeatureShow to its value before this feature, so earlier
									// features still show the group.
									if (featureKeyCode.ToString() == "FK_METER_VERIFY" && !((WidgetOperationBase)this).Device.IsFeatureEnabled("IsEnhancedCoreConnected") && !((WidgetOperationBase)this).Device.IsFeatureEnabled("Is8XX") && !((WidgetOperationBase)this).Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
									{
										((IProLinkControl)_StatusControl).Visible = false;
										isFeatureShow = wasFeatureShow;
									}
								}
								else
								{
									((IProLinkControl)_StatusControl).Visible = false;
								}
							}
						}
					}
				}
			}
			// Both branches reach this point, so the group state always follows the latest
			// evaluation.
			if (isFeatureShow)
			{
				_DeviceWidget.ShowGroup("Features");
			}
			else
			{
				_DeviceWidget.HideGroup("Features");
			}
		}
	}
}
