/*
 * Sets up the tablet second page of the field reference point wizard and fills its text from the
 * resource provider. The constructor creates the shared page view model on the wizard and binds
 * the page to the wizard. ApplyLabel then picks text and starting values by device type and by the
 * "IsFRPSuccess" feature. Back and Close are passed on to the wizard, and RemoveSubscription lets
 * an owner detach the page view model's subscriptions.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ProLink.Core;
using MeterVerification.FRP;
using PLog;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FRPSecondPageTab : FRPBasePage
    {
        /// <summary>
        /// Resolved once in the constructor and used by ApplyLabel for every label string.
        /// </summary>
        private IResourceProvider _StringProvider;

        /// <summary>
        /// The order matters: InitializeComponent creates the named controls that ApplyLabel writes
        /// to. The page view model needs its Container before InitializeViewModel runs. The
        /// BindingContext is set after the page view model exists so that bindings find it.
        /// </summary>
        public FRPSecondPageTab(FRPWizardViewModel fRPWizardViewModel) : base(fRPWizardViewModel)
        {
            this.InitializeComponent();
            _StringProvider = Container?.Resolve<IResourceProvider>();
            // Replaces any page view model already held by the wizard, so each new second page
            // brings its own.
            FRPWizardViewModel.MVFRPPageViewModel = new MVFRPPageViewModel(fRPWizardViewModel);
            FRPWizardViewModel.MVFRPPageViewModel.Container = fRPWizardViewModel.Container;
            FRPWizardViewModel.MVFRPPageViewModel.InitializeViewModel();
            this.BindingContext = this.FRPWizardViewModel;
            ApplyLabel();
        }

        /// <summary>
        /// Apply all labels dynamic.
        /// </summary>
        private void ApplyLabel()
        {
            // The 4200 device type hides the continue-measuring option and preselects
            // hold-at-last-value. It also hides the third note and reads water stiffness values
            // from the device instead of the meter factor values.
            if (Context.Device.Identity.DeviceTypeCode == DeviceTypes.DT_4200)
            {
                this.rbContinueMeasure.IsVisible = false;
                this.FRPWizardViewModel.MVFRPPageViewModel.IsRBLastValueChecked = true;
                this.ThirdNote.IsVisible = false;
                this.txtRequirement.Text = _StringProvider.GetString("4200Preconditions");
                this.txtSecond.Text = _StringProvider.GetString("4200Preconditions1");
                this.txtthird.Text = _StringProvider.GetString("4200Preconditions2");
                // The chained assignment gives as-found and as-left the same device value, so both
                // columns start equal.
                this.FRPWizardViewModel.MVFRPPageViewModel.AsfoundLPO = this.FRPWizardViewModel.MVFRPPageViewModel.AsLeftLPO = Context.Device.ReadValue<float>("DB_FRF_LPO_WATER_STIFF");
                this.FRPWizardViewModel.MVFRPPageViewModel.AsfoundRPO = this.FRPWizardViewModel.MVFRPPageViewModel.AsLeftRPO = Context.Device.ReadValue<float>("DB_FRF_RPO_WATER_STIFF");
            }
            else
            {
                this.txtRequirement.Text = _StringProvider.GetString("Preconditions");
                this.txtSecond.Text = _StringProvider.GetString("1600EPreconditions1");
                this.txtthird.Text = _StringProvider.GetString("1600EPreconditions2");
                this.ThirdNote.Text = _StringProvider.GetString("1600EPreconditions3");
                this.FRPWizardViewModel.MVFRPPageViewModel.AsfoundLPO = this.FRPWizardViewModel.MVFRPPageViewModel.AsLeftLPO = Context.Device.ReadValue<float>("SMVLPOMeterFactor");
                this.FRPWizardViewModel.MVFRPPageViewModel.AsfoundRPO = this.FRPWizardViewModel.MVFRPPageViewModel.AsLeftRPO = Context.Device.ReadValue<float>("SMVRPOMeterFactor");
            }
            // When the "IsFRPSuccess" feature is enabled, the headers, requirement text and start
            // button use the reset wording instead of the first-run wording.
            if (Context.Device.IsFeatureEnabled("IsFRPSuccess"))
            {
                txtRunFRPHeader.Text = _StringProvider.GetString("ResetFieldReferencePoint");
                // The requirement text still depends on device type inside each feature branch.
                txtRequirement2.Text = (Context.Device.Identity.DeviceTypeCode == DeviceTypes.DT_4200) ? _StringProvider.GetString("Reset4200SinglePhaseProcessFluid") : _StringProvider.GetString("Reset1600ESinglePhaseProcessFluid");
                btnStart.Text = _StringProvider.GetString("ResetFieldReferencePoint");
                txtFRPCalCulationHeader.Text = _StringProvider.GetString("ResetStep4FieldReferencePointCalculation");
            }
            else
            {
                txtRunFRPHeader.Text = _StringProvider.GetString("RunReferencePoint");
                txtRequirement2.Text = (Context.Device.Identity.DeviceTypeCode == DeviceTypes.DT_4200) ? _StringProvider.GetString("4200SinglePhaseProcessFluid") : _StringProvider.GetString("1600ESinglePhaseProcessFluid");
                btnStart.Text = _StringProvider.GetString("SetRunReferencePoint");
                txtFRPCalCulationHeader.Text = _StringProvider.GetString("Step4FieldReferencePointCalculation");
            }
            // The labels from here on are the same for every device type and feature state.
            txtFRPDataHeader.Text = _StringProvider.GetString("FieldReferencePointData");
            txtAsfound.Text = _StringProvider.GetString("AsFound");
            txtAsLeft.Text = _StringProvider.GetString("AsLeft");
            txtInlet.Text = _StringProvider.GetString("SMVLPOMeterFactor");
            txtOutlet.Text = _StringProvider.GetString("SMVRPOMeterFactor");
            txtFirst.Text = _StringProvider.GetString("SelectTransmitterOutputBehaviour");
            txtFRP.Text = _StringProvider.GetString("FieldReferencePointVerificationMessage");
            btnBack.Text = _StringProvider.GetString("Back");
            btnCancel.Text = _StringProvider.GetString("Close");
            rbContinueMeasure.Text = _StringProvider.GetString("MeterVerification_ContinueMeasure");
            rbLastValue.Text = _StringProvider.GetString("MeterVerification_HeldatLastValue");
            rbFault.Text = _StringProvider.GetString("MeterVerification_HeldatFault");
        }

        /// <summary>
        /// On back clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnBackClicked(object sender, EventArgs e)
        {
            // Moves the wizard back one page; on the first page nothing changes.
            FRPWizardViewModel.NavigateTopPrevious();
        }

        /// <summary>
        /// On cancel clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnCanceled(object sender, EventArgs e)
        {
            // Leaves the confirmation prompts and the decision to close to the wizard.
            FRPWizardViewModel.OnCancel();
        }

        /// <summary>
        /// RemoveSubscription method
        /// </summary>
        public void RemoveSubscription()
        {
            // The null-conditional does nothing when no page view model has been set.
            FRPWizardViewModel.MVFRPPageViewModel?.UnSubscribe();
        }
    }
}
