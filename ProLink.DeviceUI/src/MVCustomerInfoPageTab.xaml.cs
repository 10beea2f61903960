/*
 * Defines the customer information step of a meter verification flow. The constructor picks one of
 * two view models: a simulation view model, or a live view model tied to the database context. It
 * registers that view model in the container and makes it the page's binding context. Field labels
 * are loaded from the device's resource provider, and in live mode the fields are filled from the
 * stored customer information. When Next is clicked, the edited text is copied into the live view
 * model before the page moves on.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DA.Modbus;
using ProLink.DataEntityLibrary;
using ProLink.Infrastructure;
using Xamarin.Forms;

namespace ProLink.DeviceUI
{
    public partial class MVCustomerInfoPageTab : MVCustomerInfoPage
    {
        IProLinkContainer _Container;
        MVCutomerInfoSimulationViewModel _SimulationViewModel;
        /// <summary>
        /// Only builds the XAML tree, so the container, device and view model stay unset and the
        /// label lookups in the other constructor never run.
        /// </summary>
        public MVCustomerInfoPageTab()
        {
            InitializeComponent();
        }
        public MVCustomerInfoPageTab(MeterVerificationContext dbcontext, IProLinkContainer unityContainer, ClientNDDADevice device, MVDeviceData deviceData, IDeviceContext context, bool isSimulation)
        {
            _Container = unityContainer;
            Device = device;
            DeviceInfo = deviceData;
            DbContext = dbcontext;
            Context = context;
            IsSimulation = isSimulation;
            // Must run before the button assignments below, because the XAML-named controls such
            // as btnNextPage exist only after InitializeComponent.
            InitializeComponent();
            BtnNext = btnNextPage;
            BtnBack = btnBackPage;
            BtnCancel = btnCancelPage;
            if (IsSimulation)
            {
                IsDBSynching = false;
                _SimulationViewModel = new MVCutomerInfoSimulationViewModel(this, Device, DeviceInfo, null);
                // Registering the instance makes later container resolves of this view model type
                // return this same object.
                _Container.RegisterInstance(_SimulationViewModel);
                _SimulationViewModel.Applylabels();
                _SimulationViewModel.IsNextEnabled = true;
                this.BindingContext = _SimulationViewModel;
            }
            else
            {
                MVCutomerInfoView = new MVCutomerInfoViewModel(this, Device, DbContext, DeviceInfo, null);
                // Only the live branch sets View; the simulation branch leaves it untouched.
                View = this;
                _Container.RegisterInstance(MVCutomerInfoView);
                MVCutomerInfoView.Applylabels();
                MVCutomerInfoView.IsStopSync = false;
                this.BindingContext = MVCutomerInfoView;
            }
            // Labels are set in both modes, so the resource provider must be available through
            // Device.Context even in simulation.
            txtInstrumentOwner.LabelText = Device.Context.ResourceProvider.GetString("InstrumentOwner");
            txtContactName.LabelText = Device.Context.ResourceProvider.GetString("ContactNameOrTestedBy");
            txtCompany.LabelText = Device.Context.ResourceProvider.GetString("MeterVerification_Company");
            txtTelephone.LabelText = Device.Context.ResourceProvider.GetString("MeterVerification_Telephone");
            txtTestName.LabelText = Device.Context.ResourceProvider.GetString("TestName");
            txtNotes.LabelText = Device.Context.ResourceProvider.GetString("ReportNotes");
            txtLocation.LabelText = Device.Context.ResourceProvider.GetString("location");
            txtAppService.LabelText = Device.Context.ResourceProvider.GetString("application_service");
            if (!IsSimulation)
            {
                // The fields below are filled from ProLinkSettings.CustomerInformation only after
                // ReadcustomerInformation has run.
                ReadcustomerInformation();
                txtInstrumentOwner.SetText(ProLinkSettings.CustomerInformation.InstrumentOwner);
                txtCompany.SetText(ProLinkSettings.CustomerInformation.Company);
                txtTelephone.SetText(ProLinkSettings.CustomerInformation.Telephone);
                txtTestName.SetText(ProLinkSettings.CustomerInformation.TestName);
                txtContactName.SetText(ProLinkSettings.CustomerInformation.ContactName);
                txtNotes.SetText(ProLinkSettings.CustomerInformation.Note);
                txtLocation.SetText(ProLinkSettings.CustomerInformation.Location);
                txtAppService.SetText(ProLinkSettings.CustomerInformation.Application_Service);
            }
            TitleLbl = Device.Context.ResourceProvider.GetString("SmartMVTestDefination");
        }
        #region Page Buttons
        private void btnNext_Click(object sender, System.EventArgs e)
        {
            // The text is written first so the view model holds the edited values before
            // NextOperation runs.
            WritecustomerInfo();
            NextOperation();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            CancelOperation();
        }

        private void btnViewPreviousResult_Click(object sender, System.EventArgs e)
        {
            ViewPreviousResult_Click();
        }
        #endregion
        private void WritecustomerInfo()
        {
            // This constructor never assigns MVCutomerInfoView in simulation mode, so there the
            // copy is skipped unless it was set elsewhere.
            if (MVCutomerInfoView == null)
                return;
            MVCutomerInfoView.InstrumentOwneText = txtInstrumentOwner.Text;
            MVCutomerInfoView.CompanyText = txtCompany.Text;
            MVCutomerInfoView.TelephoneText = txtTelephone.Text;
            MVCutomerInfoView.TestNameText = txtTestName.Text;
            MVCutomerInfoView.ContactNameText = txtContactName.Text;
            MVCutomerInfoView.NotesText = txtNotes.Text;
            MVCutomerInfoView.LocationText = txtLocation.Text;
            MVCutomerInfoView.AppServiceText = txtAppService.Text;
        }
    }
}
