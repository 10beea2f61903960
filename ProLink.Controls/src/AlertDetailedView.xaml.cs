/*
 * Shows one device alert in a window: its title, description, resolution text, a list of alert
 * conditions and a row of action buttons. The constructor that takes an Alert stores the context,
 * then calls Initialize(Alert) to build the labels and prune the condition list. Unless the view
 * model is a StatusDeviceWidget, it then binds localized action buttons, copying Acknowledge
 * visibility from matching alerts in the AlertDeviceWidget. A button click passes an operation
 * name to that widget's ExecuteOperation, and Dispose disposes the widget and clears the shared
 * references.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

using Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;

using NLog;
using System.Windows.Media;


namespace ProLink.Controls
{
	/// <summary>
	///     Alert Detailed view Interaction logic
	/// </summary>
	public partial class AlertDetailedView : Window, IProLinkControl, IProLinkControlEx, IDisposable
	{
		/// <summary>
		/// Receives the AlertDeviceWidget view model. It stays null with the definition-only
		/// constructor, with a StatusDeviceWidget, or with a view model of any other type.
		/// DeviceWidget returns it.
		/// </summary>
		AlertDeviceWidget _AlertDeviceWidget;

		private readonly Logger log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Default Constructor
		/// </summary>
		/// <param name="context"></param>
		/// <param name="definition"></param>
		public AlertDetailedView(IDeviceContext context, ControlDefinition definition)
		{
			InitializeComponent();
			alertDescription.Definition = definition;
			alertDescription.Context = context;
			alertDescription.SetLabelText(context.ResourceProvider.GetString(definition.Description));
			// This constructor fills only the description, so the title and both resolution parts
			// are hidden.
			this.alertTitle.Visibility = System.Windows.Visibility.Collapsed;
			this.alertResolutionTitle.Visibility = System.Windows.Visibility.Collapsed;
			this.alertResolution.Visibility = System.Windows.Visibility.Collapsed;
		}
			
		public AlertDetailedView(Alert alertinfo, object viewModel, IResourceProvider _StringProvider,IDeviceContext context)
		{
			InitializeComponent();
			this.Context = context;
			// Initialize reads Context for strings and device identity, so Context must be
			// assigned on the line before.
			Initialize(alertinfo);
            
			this.Initialized += new EventHandler(AlertDetailedView_Initialized);           
			Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
			// A StatusDeviceWidget gets the alert data but no action buttons and no widget
			// reference.
			if (viewModel is StatusDeviceWidget)
			{
				this.DataContext = alertinfo;
				return;
			}
			_AlertDeviceWidget = viewModel as AlertDeviceWidget;
			this.DataContext = alertinfo;
			if (alertinfo.AlertActionsDefinition != null)
			{
				foreach (var controlDef in alertinfo.AlertActionsDefinition.Children)
				{
					// Each child is cast directly, so a child that is not an AlertActionDefinition
					// throws InvalidCastException.
					var alertAction = (AlertActionDefinition)controlDef;
					alertAction.Text = _StringProvider.GetString(alertAction.Label);

					if (alertAction.ButtonType == "Acknowledge")
					{
						// Scans every alert in every group. An alert whose first action has the
						// same Name supplies its Visible flag. If several alerts match, the last
						// one wins; if none match, Visible is left unchanged.
						foreach (AlertGroup alertGroup in _AlertDeviceWidget.AlertGroup)
						{
							foreach (Alert alert in alertGroup.Alerts)
							{
								if (alert.AlertActionsDefinition != null && alert.AlertActionsDefinition.Children.Count > 0 && alert.AlertActionsDefinition.Children[0].Name == alertAction.Name)
								{
									alertAction.Visible = alert.Visible;
								}
							}
						}
					}
				}
				// The list is bound only after the texts and visibility have been updated.
				this.lstButton.ItemsSource = alertinfo.AlertActionsDefinition.Children;
			}
		}

		/// <summary>
		/// Initialized is the event AlertDetailedView
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AlertDetailedView_Initialized(object sender, EventArgs e)
		{
			try
			{
				// Owner is set only when ParentWindow was assigned, and any error from that
				// assignment is logged rather than thrown.
				if (ParentWindow != null)
				{
					Owner = ParentWindow;
				}
			}
			catch (Exception ex)
			{
				log.Error("Exception Captured", ex);
			}
		}

		/// <summary>
		/// Click on the Button this function is called
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lstButton_Click(object sender, RoutedEventArgs e)
		{
			// The routed click comes from a Button in the list; its Tag carries the
			// AlertActionDefinition bound to that item.
			Button btn = e.OriginalSource as Button;
			AlertActionDefinition alertAction = btn.Tag as AlertActionDefinition;
			string opbuttonType = string.Empty;
			// An Acknowledge button sends the action's Name and is disabled after one click. Any
			// other button sends its Action value.
			if ((alertAction.ButtonType != string.Empty) && (alertAction.ButtonType == "Acknowledge"))
			{
				opbuttonType = alertAction.Name;
				btn.IsEnabled = false;
			}
			else
			{
				opbuttonType = alertAction.Action;
			}
			_AlertDeviceWidget.ExecuteOperation(opbuttonType);
		}

		/// <summary>
		/// InitializeComponent of AlertDetailedView
		/// </summary>
		/// <param name="alertInfo"></param>
		public void Initialize(Alert alertInfo)
		{
			// Each sub-control gets a fresh ControlDefinition and needs Context set before its own
			// Initialize is called.
			Definition = new ControlDefinition();
			alertTitle.Definition = new ControlDefinition();
			alertTitle.Context = Context;
			string alertLabelInfo = alertInfo.Definition.Label;
			string description = alertInfo.Definition.Description;

			// On devices with online meter verification support, the label and description of
			// these two alerts are replaced with strings from the resource provider.
			if (alertInfo.Definition.Name == "A032_MeterVerificationFaultAlarm_Active" && Context.Device.IsOnlineMVSupport)
			{
				alertLabelInfo = Context.ResourceProvider.GetString("A032_MeterVerificationFaultAlarm");
				description = Context.ResourceProvider.GetString("A032_MeterVerificationFaultAlarmDescription");
			}
			if (alertInfo.Definition.Name == "A131_MeterVerificationInfoAlarm_Active" && Context.Device.IsOnlineMVSupport)
			{
				alertLabelInfo = Context.ResourceProvider.GetString("A131_MeterVerificationInfoAlarm_Active");
				description = Context.ResourceProvider.GetString("A131_MeterVerificationInfoAlarm_Active_Description");
			}

			alertTitle.Definition.Label = alertLabelInfo;
			alertTitle.Initialize();
			alertDescription.Definition = new ControlDefinition();
			alertDescription.Definition.Label = description;
			alertDescription.Context = Context;
			alertDescription.Initialize();
			alertResolutionTitle.Definition = new ControlDefinition();
			alertResolutionTitle.Definition.Label = Context.ResourceProvider.GetString("Resolution");
			alertResolutionTitle.Context = Context;
			alertResolutionTitle.Initialize();
			alertResolution.Definition = new ControlDefinition();
			alertResolution.Definition.Label = alertInfo.Definition.Resolution;
			alertResolution.Context = Context;
			alertResolution.Initialize();
			// For these device type codes, an alert that has conditions shows only its title and
			// its condition list.
			if (Context.Device.Identity.DeviceTypeCode == 70 || Context.Device.Identity.DeviceTypeCode == 71 || Context.Device.Identity.DeviceTypeCode == 72 || Context.Device.Identity.DeviceTypeCode == 73 || Context.Device.Identity.DeviceTypeCode == 74 || Context.Device.Identity.DeviceTypeCode == 75 || Context.Device.Identity.DeviceTypeCode == 78 || Context.Device.Identity.DeviceTypeCode == 76 || Context.Device.Identity.DeviceTypeCode == 79 || Context.Device.Identity.DeviceTypeCode == 82)
			{
				if (alertInfo.LstAlertCondition != null && alertInfo.LstAlertCondition.Count > 0)
				{
					this.alertResolutionTitle.Visibility = System.Windows.Visibility.Collapsed;
					this.alertDescription.Visibility = System.Windows.Visibility.Collapsed;
					this.alertResolution.Visibility = System.Windows.Visibility.Collapsed;
				}
			}
			if (alertLabelInfo == "SecurityBreach" && alertInfo.LstAlertCondition != null && alertInfo.LstAlertCondition.Count > 0 && Context.Device.Identity.DeviceTypeCode == 70)
			{
				// FindIndex returns -1 when no entry matches, and the range check below then skips
				// the removal.
				int removeindex = alertInfo.LstAlertCondition.FindIndex(item => item.Name == "Register5586Bit13");
				// When the entry exists and the device has no WiFi display feature, or passes the
				// revision and simulation/offline checks, the entry after it is removed instead.
				// Example: a match at index 3 with no WiFi display removes index 4; with WiFi at
				// revision 500, index 3 itself is removed.
				if (removeindex >= 0 && (!Context.Device.IsFeatureEnabled("IsDisplayTypeWiFi") || (Context.Device.Identity.SoftwareRevision <= 406 && (!Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline") || Context.Device.Identity.SoftwareRevision <= 40))))
				{
					removeindex = removeindex + 1;
				}
				// When the match is the last entry, the shifted index equals Count and nothing is
				// removed.
				if (removeindex >= 0 && removeindex < alertInfo.LstAlertCondition.Count)
				{
					// This changes the Alert's own list, so the removal stays with the alert after
					// the window closes.
					alertInfo.LstAlertCondition.RemoveAt(removeindex);
				}
			}
			else if (alertLabelInfo == "SecurityBreach" && Context.Device.Identity.DeviceTypeCode == 70 && Context.Device.IsFeatureEnabled("IsHart") && Context.Device.Identity.SoftwareRevision >= 40)
			{
				object userNetworkSettingEnabledflag;
				// This branch runs only when the pruning branch does not, for example when there
				// are no conditions. A DisplayType value whose text is "2" makes the resolution
				// control rebuild with the WiFi wording.
				Context.Device.Read("DisplayType", out userNetworkSettingEnabledflag);
				if (userNetworkSettingEnabledflag != null && userNetworkSettingEnabledflag.ToString() == "2")
				{
					alertResolution.Definition = new ControlDefinition();
					alertResolution.Definition.Label = Context.ResourceProvider.GetString("Gen5_A27_SecurityBreach_Resolution_WiFi_HigherVersion");
					alertResolution.Context = Context;
					alertResolution.Initialize();
				}
			}
			// The list is bound after pruning, so it shows the trimmed conditions.
			LstGrpAlertDetail.ItemsSource = alertInfo.LstAlertCondition;
		}

		public void SetAlertDescriptionWidth(int width)
		{
			alertDescription.Width = width;
		}
		/// <summary>
		/// The Initialized handler reads this to set Owner.
		/// </summary>
		public Window ParentWindow { get; set; }

		#region MouseScroll
		/// <summary>
		/// Each wheel notch scrolls exactly one line, whatever the Delta size; a zero Delta scrolls
		/// down. Marking the event handled suppresses the ScrollViewer's default larger scroll.
		/// </summary>
		private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var scrollViwer = sender as ScrollViewer;
			if (e.Delta > 0)
			{
				scrollViwer.LineUp();
			}
			else
			{
				scrollViwer.LineDown();
			}

			e.Handled = true;
		}
		#endregion MouseScroll

		#region IDisposable

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// When called with false, nothing is released.
		/// </summary>
		protected virtual void Dispose(bool isDisposable)
		{
			if (isDisposable)
			{
				// The DeviceWidget setter only logs, so this line does not clear
				// _AlertDeviceWidget; the block below does.
				DeviceWidget = null;
				Context = null;
				if (_AlertDeviceWidget != null)
				{
					_AlertDeviceWidget.Dispose();
					_AlertDeviceWidget = null;
				}
				Definition = null;
				Container = null;
				EventAggregator = null;
				// Delegates over the same instance method compare equal, so this new handler
				// removes the one added in the constructor.
				this.Initialized -= new EventHandler(AlertDetailedView_Initialized);
			}
		}

		/// <summary>
		/// Clicking a text Run bound to an Alert with an Option1Widget closes this window, then
		/// launches that use case through the widget's context.
		/// </summary>
		private void Text1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{

			var textRun = e.OriginalSource as Run;
			if (textRun != null)
			{
				Alert alert = textRun.DataContext as Alert;
				if (alert != null && alert.Definition != null)
				{
					if (!string.IsNullOrEmpty(alert.Definition.Option1Widget))
					{
						this.Close();
						this.DeviceWidget.Context.UseCaseController.LaunchUseCase(alert.Definition.Option1Widget);
					}
				}
			}
		}



		#endregion


		#region IProLinkWindow

		/// <summary>
		/// Forwards the interface Close to Window.Close.
		/// </summary>
		void IProLinkControl.Close()
		{
			this.Close();
		}

		#endregion

		#region IProLinkControlEx Members

		public IDeviceContext Context { get; set; }

		public ControlDefinition Definition { get; set; }

		#endregion

		/// <summary>
		/// Culture Event Handler to handle Lang Change
		/// </summary>
		/// <param name="culture"></param>
		public void OnCultureChanged(string culture) { }

		#region IProLinkControl Members

		/// <summary>
		/// The getter exposes _AlertDeviceWidget; assigned values are discarded after being logged.
		/// </summary>
		public IDeviceWidget DeviceWidget
		{
			get
			{
				return _AlertDeviceWidget;
			}
			set
			{
				log.Info("By backend it sets the requested widget info");
			}
		}

		public bool HideorShowVisibility { get; set; }

		public bool Enabled { get; set; }

		public bool Visible { get; set; }

		/// <summary>
		/// Only reloads the window icon from application resources. FindResource throws when the
		/// key is missing, and that error is logged here.
		/// </summary>
		public void Initialize()
		{
			try
			{
				Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
			}
			catch (Exception ex)
			{
				log.Error("Exception Captured", ex);
			}
		}

		#endregion

		#region Container and Event Agrregator

		public IUnityContainer Container { get; set; }

		public IEventAggregator EventAggregator { get; set; }

		#endregion
	}
}
