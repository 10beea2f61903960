/*
 * Phone layout of the meter-verification customer info page. The full constructor stores the
 * device, database context and simulation flag in page properties, then picks one of two view
 * models: a simulation view model or a database-backed customer info view model. On real runs it
 * reads the saved customer information and pre-fills eight labeled text fields. On Next, the field
 * text is copied back into the view model before the next operation runs. Orientation changes
 * switch the two wrap layouts between one and two columns.
 */
using System;
using Xamarin.Forms;

using PLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public partial class MVCustomerInfoPagePhone : MVCustomerInfoPage
    {
        #region Fields
        private ILog _Log = LogManager.GetLogger(typeof(MVCustomerInfoPagePhone));
        private IProLinkContainer _Container;

        private MVCutomerInfoSimulationViewModel _SimulationViewModel;
        #endregion
        /// <summary>
        /// Only builds the XAML; it sets no device, context, container or view model and subscribes
        /// to no orientation events.
        /// </summary>
        public MVCustomerInfoPagePhone()
        {
            InitializeComponent();
        }
        #region constructor
	
        public MVCustomerInfoPagePhone(MeterVerificationContext dbcontext, IProLinkContainer unityContainer, ClientNDDADevice device, MVDeviceData deviceData, IDeviceContext context, bool isSimulation)
        {
            #region
            // These assignments come before InitializeComponent and before either view model is
            // built, since both view models are given Device and the real one also gets DbContext.
            _Container = unityContainer;
            Device = device;
            DeviceInfo = deviceData;
            DbContext = dbcontext;
            Context = context;
            IsSimulation = isSimulation;
            View = this;
            InitializeComponent();
            DependencyService.Get<IOrientation>().OrientationChanged += OnOrientationChanged;
            // Must follow InitializeComponent because it touches the wrap layouts created from
            // XAML; it applies the current orientation once, since the event only reports later
            // changes.
            AdjustCustomerInfo_OrientationChanged(DependencyService.Get<IOrientation>().GetCurrentOrientation());
            BtnNext = btnNextPage;
            BtnBack = btnBackPage;
            BtnCancel = btnCancelPage;
            // The simulation path turns off database syncing, passes no DbContext to its view
            // model and enables Next straight away.
            if (IsSimulation)
            {
                IsDBSynching = false;
                _SimulationViewModel = new MVCutomerInfoSimulationViewModel(this, Device, deviceData, null);
                // Puts this instance into the container passed in, so later lookups there can
                // reach this page's view model.
                _Container.RegisterInstance(_SimulationViewModel);
                _SimulationViewModel.Applylabels();
                _SimulationViewModel.IsNextEnabled = true;
                BindingContext = _SimulationViewModel;
            }
            else
            {
                MVCutomerInfoView = new MVCutomerInfoViewModel(this, Device, DbContext, deviceData, null);
                // Copies the page's SensorModel onto the new view model.
                MVCutomerInfoView.SensorModel = SensorModel;
                _Container.RegisterInstance(MVCutomerInfoView);
                MVCutomerInfoView.Applylabels();
                MVCutomerInfoView.IsStopSync = false;
                BindingContext = MVCutomerInfoView;
            }

            txtInstrumentOwnerPhone.LabelText = Device.Context.ResourceProvider.GetString("InstrumentOwner");
            txtContactNamePhone.LabelText = Device.Context.ResourceProvider.GetString("ContactNameOrTestedBy");
            txtCompanyPhone.LabelText = Device.Context.ResourceProvider.GetString("MeterVerification_Company");
            txtTelephonePhone.LabelText = Device.Context.ResourceProvider.GetString("MeterVerification_Telephone");
            txtTestName.LabelText = Device.Context.ResourceProvider.GetString("TestName");
            txtNotesPhone.LabelText = Device.Context.ResourceProvider.GetString("ReportNotes");
            txtLocationPhone.LabelText = Device.Context.ResourceProvider.GetString("location");
            txtAppServicePhone.LabelText = Device.Context.ResourceProvider.GetString("application_service");

            // Only real runs pre-fill the fields; in simulation they keep what XAML and the
            // bindings give them.
            if (!IsSimulation)
            {
                // Runs before the SetText calls below, which read
                // ProLinkSettings.CustomerInformation.
                ReadcustomerInformation();
                txtInstrumentOwnerPhone.SetText(ProLinkSettings.CustomerInformation.InstrumentOwner);
                txtCompanyPhone.SetText(ProLinkSettings.CustomerInformation.Company);
                txtTelephonePhone.SetText(ProLinkSettings.CustomerInformation.Telephone);
                txtTestName.SetText(ProLinkSettings.CustomerInformation.TestName);
                txtContactNamePhone.SetText(ProLinkSettings.CustomerInformation.ContactName);
                txtNotesPhone.SetText(ProLinkSettings.CustomerInformation.Note);
                txtLocationPhone.SetText(ProLinkSettings.CustomerInformation.Location);
                txtAppServicePhone.SetText(ProLinkSettings.CustomerInformation.Application_Service);
            }
            TitleLbl = Device.Context.ResourceProvider.GetString("SmartMeterVerification");
            #endregion
        }
        #endregion
        #region Events
        private void btnNext_Click(object sender, EventArgs e)
        {
            // The field text is pushed into the view model first, so the next operation sees the
            // user's latest edits.
            WritecustomerInfo();
            NextOperation();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            CancelOperation();
        }

        private void btnViewPreviousResult_Click(object sender, EventArgs e)
        {
            ViewPreviousResult_Click();
        }

        private void WritecustomerInfo()
        {
            // Makes this a no-op when there is no customer info view model, as in the simulation
            // path, where the constructor assigns only _SimulationViewModel.
            if (MVCutomerInfoView == null)
                return;
            MVCutomerInfoView.InstrumentOwneText = txtInstrumentOwnerPhone.Text;
            MVCutomerInfoView.CompanyText = txtCompanyPhone.Text;
            MVCutomerInfoView.TelephoneText = txtTelephonePhone.Text;
            MVCutomerInfoView.TestNameText = txtTestName.Text;
            MVCutomerInfoView.ContactNameText = txtContactNamePhone.Text;
            MVCutomerInfoView.NotesText = txtNotesPhone.Text;
            MVCutomerInfoView.LocationText = txtLocationPhone.Text;
            MVCutomerInfoView.AppServiceText = txtAppServicePhone.Text;
        }
        #endregion

        #region UI Events (Phone Handling)
        private void OnOrientationChanged(object sender, Orientation e)
        {
            AdjustCustomerInfo_OrientationChanged(e);
        }
        /// <summary>
        /// Portrait gives one column per layout; any other orientation gives two columns, so both
        /// sections always use the same column count.
        /// </summary>
        private void AdjustCustomerInfo_OrientationChanged(Orientation orientation)
        {
            if (orientation == Orientation.Portrait)
            {
                _TestDefinitionWrapLayout.UniformColumns = 1;
                _CustomerIdentityWrapLayout.UniformColumns = 1;
            }
            else
            {
                _TestDefinitionWrapLayout.UniformColumns = 2;
                _CustomerIdentityWrapLayout.UniformColumns = 2;
            }
        }
        #endregion
    }
}
