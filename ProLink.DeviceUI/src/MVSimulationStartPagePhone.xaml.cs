/*
 * Runs the phone layout of the meter verification simulation start page. The constructor hands the
 * page's named XAML buttons to the base class, builds a start-page view model and a customer-info
 * view model over the same device data, binds the page to the start-page view model, and fills the
 * process-variable area from a widget layout in the device configuration. The base class and view
 * model then call back through the overrides to read the output-behavior radio buttons and to
 * update progress, the Start button and the output-behavior message. Starting verification is
 * handed to the view model.
 */
using System;
using System.Xml.Serialization;
using PLog;
using ProLink.Controls;
using ProLink.Controls.Annotations;
using ProLink.Controls.Converter;
using ProLink.Controls.Graph;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Configuration.DeviceConfiguration;
using ProLink.Core.Tables.HistoryLog;
using ProLink.Core.UI;
using ProLink.Core.Utilities;
using ProLink.MessageBox;
using Xamarin.Forms;
using ProLink.Controls.ConfigScreens;

#pragma warning disable RCS1036 // Remove unnecessary blank line.

namespace ProLink.DeviceUI
{
    public partial class MVSimulationStartPagePhone : MVSimulationStartPage
    {
        /// <summary>
        /// The logger is keyed to MVStartPage, so its entries carry that type's name rather than
        /// this page's.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(typeof(MVStartPage));

        private MVCutomerInfoSimulationViewModel _CustomerInfoViewModel;

        #region Constructor

        public MVSimulationStartPagePhone()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here: Container is set before StringProvider is resolved from it, and
        /// Context is assigned before CreateProcessVariables, which reads Context.Device.
        /// </summary>
        public MVSimulationStartPagePhone(IProLinkContainer unityContainer, IDeviceContext context, bool isLiteLicense, MVDeviceData mvDeviceData)
        {
            InitializeComponent();
            Container = unityContainer;

            BtnNext = btnNextStartPage;
            BtnBack = btnBackStartPage;
            BtnCancel = btnCanelStartPage;
            // Only type code 75 sets Is4200; any other code leaves it at its existing value.
            if (context.Device.Identity.DeviceTypeCode == 75)  // 75 is 4200, (same as IsModel4200)
                Is4200 = true;

            // Without a container, StringProvider is left unset.
            if (Container != null)
            {
                StringProvider = Container.Resolve<IResourceProvider>();
            }

            ControlList = new ProLinkControlCollection();

            ViewModel = new MVStartPageSimulationViewModel(this, context, mvDeviceData);
            _CustomerInfoViewModel = new MVCutomerInfoSimulationViewModel(null, context.Device, mvDeviceData, this);
            ViewModel.StartPage = this;
            ViewModel.IsLiteLicense = isLiteLicense;
            ViewModel.Container = unityContainer;
            ViewModel.InitializeViewModel();
            BindingContext = ViewModel;
            DeviceInfo = mvDeviceData;
            ViewModel.ApplyLabel();

            Context = context;

            CreateProcessVariables();
            ViewModel.SetConfigImageChange(AbortStatus.TRUE);
            ViewModel.SetZeroImageChange(AbortStatus.TRUE);
            // The Start button is switched on here only for a lite license on a device without
            // online support; in every other case its state is left to the XAML and the view
            // model.
            if (!ViewModel.IsOnlineSupported && isLiteLicense)  // Offline support is needed for Start button enable/disable
                btnStart.IsEnabled = true;
            ViewModel.RunCounterValue = 0;
        }

        private void CreateProcessVariables()
        {
            // The widget is found by name, and its Layout element is cast with as, so anything
            // other than a LayoutDefinition reaches the factory as null.
            WidgetDefinition widget = Context.Device.DeviceConfiguration.GetWidgetDefinition("MVProcessVariableWidget");
            LayoutDefinition layout = ((ConfigurationElement) widget).GetElement("Layout") as LayoutDefinition;
            // The factory builds the view against the view model, and the result becomes the
            // pvWidget content.
            View view = DeviceControlFactory.CreateControl(ViewModel, this, layout, this);
            pvWidget.Content = view;
        }

        #endregion

        #region Events

        private void BtnStart_Click(object sender, EventArgs e)
        {
            ViewModel.DoMeterVerification();
        }

        private void BtnConUnchanged_Click(object sender, EventArgs e)
        {
            ProlinkMessageBox.Show(ConfigChangedMessage, ViewModel.ResourceProvider.GetString("IDS_FCFV_CFG_CHANGED_TITLE"), MessageBoxButtons.Ok, MessageBoxImage.Information, false);
        }

        private void ZeroUnchanged_Click(object sender, EventArgs e)
        {
            ProlinkMessageBox.Show(ZeroChangedMessage, ViewModel.ResourceProvider.GetString("IDS_FCFV_ZERO_CHANGED_TITLE"), MessageBoxButtons.Ok, MessageBoxImage.Information, false);
        }
        #endregion

        #region Properities

        /// <summary>
        /// IsChecked is nullable, and .Value reads it directly.
        /// </summary>
        public override bool GetHeldatFaultState()
        {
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
            // The update is queued to the main thread, so this method returns before the bar
            // changes.
            Device.BeginInvokeOnMainThread(() =>
            {
                pbProgress.UpdateProgressBarValue(progressValue);
            });
        }

        public override void SetVisiblityforAnimatedImage(bool isVisble)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The Start button is the inverse of the visibility flag: it is disabled while the
                // animated image shows.
                btnStart.IsEnabled = !isVisble;
            });
        }

        public override void ResetOutputBehavior(bool value)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // All three output-behavior options are enabled or disabled together.
                rbFault.IsEnabled = rbLastValue.IsEnabled = rbContinueMeasure.IsEnabled = value;

                // The converter's result is turned into a string with ToString and stored as the
                // view model's ChangedImagePath.
                ImageConverter imageconverter = new ImageConverter();
                // These are independent ifs, not else-ifs: if more than one option reads as
                // checked, the fault branch runs last and its message and image win.
                if (rbContinueMeasure.IsChecked == true)
                {
                    message.Text = Context.ResourceProvider.GetString("IDS_FCFV_CONTINUE_MEASURE_MSG");
                    ViewModel.ChangedImagePath = imageconverter.Convert("Images/TickMark.png", null, null, null).ToString();
                }
                if (rbLastValue.IsChecked == true)
                {
                    // When online is not supported, the offline wording of the message is used
                    // instead.
                    string msg = ViewModel.IsOnlineSupported ? Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_MSG") : Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_Offline_MSG");
                    message.Text = msg;
                    ViewModel.ChangedImagePath = imageconverter.Convert("Images/ExlamatoryMark.png", null, null, null).ToString();
                }
                if (rbFault.IsChecked == true)
                {
                    string msg = ViewModel.IsOnlineSupported ? Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_MSG") : Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_offline_MSG");
                    message.Text = msg;
                    ViewModel.ChangedImagePath = imageconverter.Convert("Images/ExlamatoryMark.png", null, null, null).ToString();
                }
            });
        }
        #endregion

    }

}
