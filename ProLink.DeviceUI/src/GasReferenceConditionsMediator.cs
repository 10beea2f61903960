using System;
using System.Windows;
using ProLink;
using GALRAVIO.Device;
using ProLink.Controls;
using ProLink.Core.UI;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
	/// <summary>
	/// Screen showing the standard temperature and pressure as read-only reference conditions.
	/// </summary>
	public class GasReferenceConditionsMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
	{
		private readonly Logger log = LogManager.GetCurrentClassLogger();
		public GasReferenceConditionsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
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
			Device.Context.ResourceProvider.LanguageChanged -= new ProLink.Core.LanguageChangedDelegate(ResourceProvider_LanguageChanged);
			Device.Context.ResourceProvider.LanguageChanged += new ProLink.Core.LanguageChangedDelegate(ResourceProvider_LanguageChanged);

			// Reference values come from the device, so the user cannot edit them here.
			_DeviceWidget.DisableItems(new string[] { "GasTemperature", "GasPressure" });
		}

		protected override void Dispose(bool disposable)
		{
			// The language handler is released with the mediator, so a closed page no longer
			// answers language changes.
			if (Device != null)
				Device.Context.ResourceProvider.LanguageChanged -= new ProLink.Core.LanguageChangedDelegate(ResourceProvider_LanguageChanged);
			base.Dispose(disposable);
		}

		/// <Summary>
		/// reading items automatically
		/// </Summary>
		public override void BeforeReadItems(ItemCollection itemsToReadCollection)
		{
			base.BeforeReadItems(itemsToReadCollection);
			// Values are refilled before each read, so the screen always shows the current
			// standards.
			this.OnWidgetActivate();
		}

		public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			base.AfterReadItems(source, eventArgs);
		}

		/// <Summary>
		/// load the standard temperature and pressure values when activating the widget
		/// </Summary>
		public override void OnWidgetActivate()
		{
			base.OnWidgetActivate();
			try
			{
				var gasWizardUtility = new GasWizardUtility(Device);
				_DeviceWidget.SetValue("GasTemperature", gasWizardUtility.GetStdTemperature());
				_DeviceWidget.SetValue("GasPressure", gasWizardUtility.GetStdPressure());
				UpdateDataItemsToWorkItem();
			}
			catch (Exception e)
			{
				// Only the message is logged, so the stack trace is lost.
				log.Error(e.Message);
			}
		}

		/// <summary>
		/// Data item value Change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.UserValueChanged(sender, eventArgs);
			UpdateDataItemsToWorkItem();
		}

		/// <summary>
		/// update device according to the number of items changed
		/// </summary>
		private void UpdateDataItemsToWorkItem()
		{
			_DeviceWidget.GetAllItemValueCollection();
		}
	}
}
