/*
 * Shows a device's connection state on a widget's status control and provides operations that open
 * other widgets. The mediator records the device port as "ProtocolName" and looks up that control,
 * then listens for "DeviceCommunicationStatus" through both a subscription event and a value
 * container. Both paths use one rule: a value of 1 marks the device not connected, and any other
 * value shows a label derived from the connection type. Each operation class launches one named
 * use case through the widget context.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
	public class DeviceInfoControlMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
	{
		private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Assigned in InitializeSubscription from the "ProtocolName" control; it stays null if
		/// that control is not an IProLinkStatusControl, and then SetOnline and SetOffline change
		/// nothing.
		/// </summary>
		private IProLinkStatusControl _StatusControl;

		public DeviceInfoControlMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
			: base(name, dataConfiguration, widgetDefinition)
		{
		}

		/// <summary>
		/// The base call runs first, and the control is fetched before SetOnline so that the
		/// initial status has a target.
		/// </summary>
		public override void InitializeSubscription()
		{
			base.InitializeSubscription();

			// A direct cast, so a Device of any other type throws InvalidCastException here.
			String ProtocolName = ((ProLink.Core.Device)Device).Identity.Port.ToString();

			_DeviceWidget.SetValue("ProtocolName", ProtocolName);
			_StatusControl = _DeviceWidget.GetControl("ProtocolName") as IProLinkStatusControl;
			this.SetOnline();

			// Two sources report the same item, and a null result just skips that listener.
			var deviceFaultStatusSubscription = Device.GetOrCreateSubscription("DeviceCommunicationStatus");
			if (deviceFaultStatusSubscription != null)
			{
				deviceFaultStatusSubscription.DeviceSubscriptionEvent += deviceFaultStatusSubscription_DeviceSubscriptionEvent;
			}

			var deviceCommunicationStatusValueContainer = Device.GetOrCreateValueContainer("DeviceCommunicationStatus");
			if (deviceCommunicationStatusValueContainer != null)
			{
				deviceCommunicationStatusValueContainer.ValueChanged += deviceCommunicationStatusValueContainer_ValueChanged;
			}
		}

		/// <summary>
		/// Null args or a null value are ignored; a value such as "1" converts to 1 and sets
		/// offline, 0 calls SetOnline, and a value that cannot convert is logged.
		/// </summary>
		void deviceCommunicationStatusValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
		{
			try
			{
				if (args != null && args.Value != null)
				{
					int commValue = Convert.ToInt32(args.Value);
					if (commValue == 1)
					{
						this.SetOffline();
					}
					else
						this.SetOnline();
				}
			}
			catch (Exception ex)
			{
				log.Error("Exception Captured", ex);
			}
		}

		/// <summary>
		/// Routes subscription events through AfterSubscribe so they share its status logic.
		/// </summary>
		void deviceFaultStatusSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
		{
			AfterSubscribe(sender, eventArgs);
		}

		public override void OnWidgetActivate()
		{
			base.OnWidgetActivate();
		}

		public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			base.AfterReadItems(source, eventArgs);
		}

		/// <summary>
		/// Errors from the base call or the conversion are logged and not rethrown to the event
		/// source.
		/// </summary>
		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
		{
			try
			{
				base.AfterSubscribe(sender, eventArgs);
				if (eventArgs != null && eventArgs.ItemValueResultCollection != null)
				{
					if (eventArgs.ItemValueResultCollection.Contains("DeviceCommunicationStatus"))
					{
						int commValue = Convert.ToInt32(eventArgs.ItemValueResultCollection["DeviceCommunicationStatus"].Value);
						if (commValue == 1)
						{
							this.SetOffline();
						}
						else
							this.SetOnline();
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("Exception Captured", ex);
			}
		}

		private void SetOffline()
		{
			if (_StatusControl != null)
				_StatusControl.SetStatus("DeviceNotConnected");
		}

		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);
		}

		/// <summary>
		/// Picks the label by exact string match on the connection type; a serial RTU type gives
		/// "Modbus", and an unlisted type gives "Offline".
		/// </summary>
		public void SetOnline()
		{
			String statasName = null;

			// With no device, the method returns and the current status is left unchanged.
			if (Device == null)
				return;

			if (((ProLink.Core.Device)Device).Identity.ConnectionType == "galravio.modbus.serial.ascii" ||
				((ProLink.Core.Device)Device).Identity.ConnectionType == "galravio.modbus.serial.rtu" ||
				((ProLink.Core.Device)Device).Identity.ConnectionType == "galravio.modbus.serial.tcp" ||
				((ProLink.Core.Device)Device).Identity.ConnectionType == "galravio.modbus.wifi.tcp")
			{
				statasName = "Modbus";
			}
			else if (((ProLink.Core.Device)Device).Identity.ConnectionType == "galravio.hart.serial.bel202" ||
				((ProLink.Core.Device)Device).Identity.ConnectionType == "galravio.hart.serial.rs485")
			{
				statasName = "Hart";
			}
			else if (((ProLink.Core.Device)Device).Identity.ConnectionType == "galravio.simulation")
			{
				statasName = "Simulation";
			}
			else
			{
				statasName = "Offline";
			}

			if (_StatusControl != null)
			{
				_StatusControl.SetStatus(statasName);
			}
		}

	}

	/// <summary>
	/// Returns true once the launch call returns, whatever that call did.
	/// </summary>
	public class TrendOperation : OperationBase, IOperation
	{
		public TrendOperation(IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)
		{ }

		public override bool Execute()
		{
			_DeviceWidget.Context.UseCaseController.LaunchUseCase("TrendWidget");
			return true;
		}
	}

	public class LogSessionOperation : OperationBase, IOperation
	{
		public LogSessionOperation(IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)
		{
		}

		public override bool Execute()
		{
			_DeviceWidget.Context.UseCaseController.LaunchUseCase("LogSessionWidget");
			return true;
		}
	}

	public class DeviceInfoOperation : OperationBase, IOperation
	{
		public DeviceInfoOperation(IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)
		{
		}

		public override bool Execute()
		{
			_DeviceWidget.Context.UseCaseController.LaunchUseCase("DeviceInfoWidget");
			return true;
		}
	}

	public class MeasurementConfidenceWidgetOperation : OperationBase, IOperation
	{
		public MeasurementConfidenceWidgetOperation(IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)
		{
		}

		public override bool Execute()
		{
			_DeviceWidget.Context.UseCaseController.LaunchUseCase("MeasurementConfidenceWidget");
			return true;
		}
	}
}
