/*
 * Sets up the start tab of a meter verification simulation and carries the calls between its
 * controls and its view model. The constructor maps the page's buttons onto the base-class
 * properties and builds the start-page view model and a customer-info view model over the same
 * device data. It binds the page to the start-page view model and then builds the process-variable
 * widget from the device configuration. Click handlers forward to the view model or show
 * information boxes. The overrides let the view model read the chosen output behavior and push
 * progress, start-button and output-option changes back, with UI changes marshalled to the main
 * thread.
 */
using System;
using ProLink.Controls;
using ProLink.Controls.Converter;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.MessageBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProLink.DeviceUI
{
	public partial class MVSimulationStartPageTab : MVSimulationStartPage
	{
		MVCutomerInfoSimulationViewModel _CustomerInfoViewModel;
		public MVSimulationStartPageTab()
		{
			InitializeComponent();
		}

		public MVSimulationStartPageTab(IProLinkContainer unityContainer, IDeviceContext context, bool isLiteLicense, MVDeviceData mvDeviceData)
		{
			InitializeComponent();
			BtnNext = btnNextStartPage;
			BtnBack = btnBackStartPage;
			BtnCancel = btnCanelStartPage;
			Container = unityContainer;
			// Is4200 is set only when the device type code is 75; otherwise it keeps its default.
			if (((ProLink.Core.Device)context.Device).Identity.DeviceTypeCode == 75)
			{
				Is4200 = true;
			}
			if ((object)Container != null)
			{
				StringProvider = Container.Resolve<IResourceProvider>();
			}
			ControlList = new ProLinkControlCollection();
			ViewModel = new MVStartPageSimulationViewModel(this, context, mvDeviceData);
			_CustomerInfoViewModel = new MVCutomerInfoSimulationViewModel(null, context.Device, mvDeviceData, this);
			// The view model receives the page twice: through its constructor and through
			// StartPage.
			ViewModel.StartPage = this;
			ViewModel.IsLiteLicense = isLiteLicense;
			ViewModel.Container = unityContainer;
			ViewModel.InitializeViewModel();
			BindingContext = ViewModel;
			DeviceInfo = mvDeviceData;
			ViewModel.ApplyLabel();
			// Context must be assigned before CreateProcessVariables, which reads Context.Device;
			// ViewModel must also exist by then, since the control factory binds to it.
			Context = context;
			CreateProcessVariables();
			ViewModel.SetConfigImageChange(AbortStatus.TRUE);
			ViewModel.SetZeroImageChange(AbortStatus.TRUE);
			// The non-short-circuit & evaluates both operands. The start button is enabled here
			// only for a lite license on a device without online support; otherwise it keeps its
			// XAML state.
			if (!ViewModel.IsOnlineSupported & isLiteLicense)
			{
				btnStart.IsEnabled = true;
			}
			ViewModel.RunCounterValue = 0;
		}

		public void BtnStart_Clicked(object sender, System.EventArgs e)
		{
			ViewModel.DoMeterVerification();
		}

		public void BtnConUnchanged_Click(object sender, System.EventArgs e)
		{
			ProlinkMessageBox.Show(ConfigChangedMessage, ViewModel.ResourceProvider.GetString("IDS_FCFV_CFG_CHANGED_TITLE"), MessageBoxButtons.OK, MessageBoxImage.Information, false);
		}

		public void ZeroUnchanged_Click(object sender, System.EventArgs e)
		{
			ProlinkMessageBox.Show(ZeroChangedMessage, ViewModel.ResourceProvider.GetString("IDS_FCFV_ZERO_CHANGED_TITLE"), MessageBoxButtons.OK, MessageBoxImage.Information, false);
		}

		private void CreateProcessVariables()
		{
			// Looks up the layout of the widget definition named "MVProcessVariableWidget" and
			// renders it with the page's view model as data source, replacing the content of
			// pvWidget.
			WidgetDefinition widgetDefinition = Context.Device.DeviceConfiguration.GetWidgetDefinition("MVProcessVariableWidget");
			LayoutDefinition layoutDefinition = (((ConfigurationElement)widgetDefinition).GetElement("Layout") as LayoutDefinition);
			View content = DeviceControlFactory.CreateControl(ViewModel, this, layoutDefinition, this);
			pvWidget.Content = content;
		}

		public override bool GetHeldatFaultState()
		{
			// IsChecked must hold a value, or reading .Value throws.
			return rbFault.IsChecked.Value;
		}

		public override bool GetHeldatLastState()
		{
			return rbLastValue.IsChecked.Value;
		}

		public override bool GetContinueState()
		{
			return rbContinueMeasure.IsChecked.Value;
		}

		public override void UpdateProgress(int progressValue)
		{
			// Posting to the main thread lets the view model report progress from any thread.
			Xamarin.Forms.Device.BeginInvokeOnMainThread(delegate
			{
				pbProgress.UpdateProgressBarValue(progressValue);
			});
		}

		public override void SetVisiblityforAnimatedImage(bool isVisble)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(delegate
			{
				btnStart.IsEnabled = !isVisble;
			});
		}

		public override void ResetOutputBehavior(bool value)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(delegate
			{
				// The chained assignment gives all three output-behavior radio buttons the same
				// IsEnabled value.
				bool isEnabled = (rbFault.IsEnabled = (rbLastValue.IsEnabled = (rbContinueMeasure.IsEnabled = value)));
				ImageConverter imageConverter = new ImageConverter();
				bool? isChecked = rbContinueMeasure.IsChecked;
				bool flag = true;
				// Each branch sets the message and icon for one checked option. The checks run in
				// order, so if more than one were checked, fault would win over last value, which
				// wins over continue.
				if (isChecked.GetValueOrDefault() == flag && isChecked.HasValue)
				{
					message.Text = Context.ResourceProvider.GetString("IDS_FCFV_CONTINUE_MEASURE_MSG");
					ViewModel.ChangedImagePath = imageConverter.Convert("Images/TickMark.png", (Type)null, (object)null, (System.Globalization.CultureInfo)null).ToString();
				}
				isChecked = rbLastValue.IsChecked;
				flag = true;
				if (isChecked.GetValueOrDefault() == flag && isChecked.HasValue)
				{
					string text = (ViewModel.IsOnlineSupported ? Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_MSG") : Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_Offline_MSG"));
					message.Text = text;
					ViewModel.ChangedImagePath = imageConverter.Convert("Images/ExlamatoryMark.png", (Type)null, (object)null, (System.Globalization.CultureInfo)null).ToString();
				}
				isChecked = rbFault.IsChecked;
				flag = true;
				if (isChecked.GetValueOrDefault() == flag && isChecked.HasValue)
				{
					string text2 = (ViewModel.IsOnlineSupported ? Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_MSG") : Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_offline_MSG"));
					message.Text = text2;
					ViewModel.ChangedImagePath = imageConverter.Convert("Images/ExlamatoryMark.png", (Type)null, (object)null, (System.Globalization.CultureInfo)null).ToString();
				}
			});
		}

		private static readonly PLog.ILog _Log = PLog.LogManager.GetLogger(typeof(MVStartPage));
    }
}
