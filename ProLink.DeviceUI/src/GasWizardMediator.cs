/*
 * Controls the gas properties page of the gas wizard. With GasProperty 1 the user describes a gas
 * through OtherGasProperty, which unlocks molecular weight (0), specific gravity against air (1)
 * or density with its temperature and pressure (2). With any other GasProperty, GasType is used
 * instead. A change to GasProperty or OtherGasProperty first clears values tied to the choices not
 * taken, then enables and disables fields to match. InitializeSubscription, rerun by OnNext and on
 * language change, resets the fields to 0 and locks the detail fields.
 */
using ProLink.Controls;
using System;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Configuration;
using GALRAVIO.Device;
using ProLink.Core.UI;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
	public class GasWizardMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
	{
		public GasWizardMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
			: base(name, dataConfiguration, widgetDefinition)
		{
		}
		/// <Summary>
		/// on Language change
		/// </Summary>
		void ResourceProvider_LanguageChanged(string culture)
		{
			InitializeSubscription();
		}

		public override void OnNext()
		{
			base.OnNext();
			InitializeSubscription();
		}
		public override void InitializeSubscription()
		{
			base.InitializeSubscription();
			// Any earlier handler is removed before it is added again, so one language change
			// runs it only once.
			Device.Context.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
			Device.Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);

			// Resetting sets GasProperty back to 0, and OtherGasProperty and the five detail
			// fields are locked right after.
			this.ResetDataItems();
			_DeviceWidget.DisableItem("OtherGasProperty");
			this.DisableOtherGasPropertyItems();
		}

		protected override void Dispose(bool disposable)
		{
			// The language handler is released with the mediator, so a closed page no longer
			// answers language changes.
			if (Device != null)
				Device.Context.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
			base.Dispose(disposable);
		}

		/// <Summary>
		/// Page load
		/// </Summary>
		public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			base.AfterReadItems(source, eventArgs);
			UpdateDataItemsToWorkItem();
			ShowComparedtoWaterNote();
		}

		/// <summary>
		/// Data item value Change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.UserValueChanged(sender, eventArgs);
			// Dependent values are cleared first, before the enable and disable steps below run.
			this.ResetDataItems(eventArgs.Item);
			if (eventArgs.Item.Name != null)
			{
				if (eventArgs.Item.Name == "GasProperty")
				{
					// All five detail fields are locked first, so EnableOtherGasPropertyItems only
					// has to unlock the set for the current OtherGasProperty value.
					this.DisableOtherGasPropertyItems();
					if (eventArgs.Item.Value.ToString() == "1")
					{
						_DeviceWidget.EnableItem("OtherGasProperty");
						_DeviceWidget.DisableItem("GasType");
						this.EnableOtherGasPropertyItems();
					}
					else
					{
						_DeviceWidget.DisableItem("OtherGasProperty");
						_DeviceWidget.EnableItem("GasType");
						_DeviceWidget.ClearHotItem("GasType");
					}
				}
				if (eventArgs.Item.Name == "OtherGasProperty")
				{
					this.DisableOtherGasPropertyItems();
					this.EnableOtherGasPropertyItems();
				}
			}
			UpdateDataItemsToWorkItem();
		}

		/// <Summary>
		/// Disable Other gas Property items
		/// </Summary>
		private void DisableOtherGasPropertyItems()
		{
			_DeviceWidget.DisableItems(new string[] { "MolecularWeight", "SpecificGravityComparedtoAir", "GasDensity", "GasTemperature", "GasPressureDensity" });
		}

		/// <Summary>
		/// Enable Other gas Property items
		/// </Summary>
		private void EnableOtherGasPropertyItems()
		{
			DataItem otherGasProperty = _DeviceWidget.GetItem("OtherGasProperty");
			if (otherGasProperty != null)
			{
				if (otherGasProperty.Value.ToString() == "0")
				{
					_DeviceWidget.EnableItem("MolecularWeight");
				}
				else if (otherGasProperty.Value.ToString() == "1")
				{
					_DeviceWidget.EnableItem("SpecificGravityComparedtoAir");
				}
				else if (otherGasProperty.Value.ToString() == "2")
				{
					_DeviceWidget.EnableItems(new string[] { "GasDensity", "GasTemperature", "GasPressureDensity" });
				}

			}
		}

		/// <Summary>
		/// Reset data Items
		/// </Summary>
		private void ResetDataItems()
		{
			_DeviceWidget.SetValue("GasProperty", 0);
			_DeviceWidget.SetValue("GasType", 0);
			_DeviceWidget.SetValue("OtherGasProperty", 0);
			_DeviceWidget.SetValue("MolecularWeight", 0);
			_DeviceWidget.SetValue("SpecificGravityComparedtoAir", 0);
			_DeviceWidget.SetValue("GasDensity", 0);
			_DeviceWidget.SetValue("GasTemperature", 0);
			_DeviceWidget.SetValue("GasPressureDensity", 0);
		}
		/// <Summary>
		/// Reset data Items resert match fileds clear hot items
		/// </Summary>
		private void ResetDataItems(DataItem bindableDataItem)
		{
			// Nothing happens when the changed item has no value. A GasProperty change resets
			// GasType and OtherGasProperty to 0. A return to 0 also clears every field through
			// ResetDataItems() and drops the item's hot flag.
			if (bindableDataItem.Value != null)
			{
				if (bindableDataItem.Name == "GasProperty")
				{
					_DeviceWidget.SetValue("GasType", 0);
					_DeviceWidget.SetValue("OtherGasProperty", 0);
					if (bindableDataItem.Value.ToString() == "0")
					{
						bindableDataItem.IsHot = false;
						ResetDataItems();
					}
				}
				else if (bindableDataItem.Name == "OtherGasProperty")
				{
					// Each OtherGasProperty choice zeroes the fields of the other choices and
					// keeps its own: 0 keeps MolecularWeight, 1 keeps
					// SpecificGravityComparedtoAir, and 2 keeps density, temperature and pressure.
					if (bindableDataItem.Value.ToString() == "0")
					{
						bindableDataItem.IsHot = false;
						_DeviceWidget.SetValue("SpecificGravityComparedtoAir", 0);
						_DeviceWidget.SetValue("GasDensity", 0);
						_DeviceWidget.SetValue("GasTemperature", 0);
						_DeviceWidget.SetValue("GasPressureDensity", 0);
					}
					else if (bindableDataItem.Value.ToString() == "1")
					{
						_DeviceWidget.SetValue("MolecularWeight", 0);
						_DeviceWidget.SetValue("GasDensity", 0);
						_DeviceWidget.SetValue("GasTemperature", 0);
						_DeviceWidget.SetValue("GasPressureDensity", 0);

					}
					else if (bindableDataItem.Value.ToString() == "2")
					{
						_DeviceWidget.SetValue("MolecularWeight", 0);
						_DeviceWidget.SetValue("SpecificGravityComparedtoAir", 0);
					}
				}
			}
		}
		
		/// <summary>
		/// update device according to the number of items changed
		/// </summary>
		private void UpdateDataItemsToWorkItem()
		{
			_DeviceWidget.GetAllItemValueCollection();
		}

		///<Summary>
		///show compare to water note
		///</Summary>
		private void ShowComparedtoWaterNote()
		{
			// As on the summary page, the note shows only when DensityUnitCode reads 90.
			int densityunitvalue = Device.ReadValue<int>("DensityUnitCode");
			bool isDensityunitvalue = densityunitvalue == 90 ? true : false;
			var sgComparedtoWater = _DeviceWidget.GetControl("SGUComparedtoWater") as ProLink.Core.UI.IProLinkControl;
			if (sgComparedtoWater != null)
			{
				sgComparedtoWater.Visible = isDensityunitvalue;
			}
		}
	}
}
