/*
 * Builds the phone layout of the second field reference point wizard page. The constructor creates
 * a new MVFRPPageViewModel on the shared wizard view model, gives it the wizard's container,
 * initializes it, binds the page to the wizard view model and then fills the labels. ApplyLabel
 * chooses texts, visible controls and which device parameters to read, based on whether the device
 * type code equals Device4200TypeCode and whether the IsFRPSuccess feature is enabled. Back and
 * close hand off to the wizard, and RemoveSubscription lets the owner unsubscribe the page view
 * model.
 */
using ProLink.Core;
using Prism.Common;
using System;
using Xamarin.Forms;

namespace ProLink.DeviceUI
{
	public partial class FRPSecondPagePhone :FRPBasePage
	{
		/// <summary>
		/// Compared with Context.Device.Identity.DeviceTypeCode in two places: the device-specific
		/// branch and the fluid requirement text.
		/// </summary>
		const int Device4200TypeCode = 75;

		IResourceProvider _StringProvider;
		public FRPSecondPagePhone(FRPWizardViewModel fRPWizardViewModel) : base(fRPWizardViewModel)
		{
			InitializeComponent();
			// ApplyLabel calls this provider with no null check, so the container must resolve
			// IResourceProvider before the constructor reaches ApplyLabel.
			_StringProvider = Container?.Resolve<IResourceProvider>();
			// The page view model has to exist and be initialized before ApplyLabel, which writes
			// its As-found and As-left meter factors and the last-value flag.
			this.FRPWizardViewModel.MVFRPPageViewModel = new MVFRPPageViewModel(fRPWizardViewModel);
			this.FRPWizardViewModel.MVFRPPageViewModel.Container = fRPWizardViewModel.Container;
			this.FRPWizardViewModel.MVFRPPageViewModel.InitializeViewModel();
			this.BindingContext = this.FRPWizardViewModel;
			ApplyLabel();
		}

		void ApplyLabel()
		{
			if (Context.Device.Identity.DeviceTypeCode == Device4200TypeCode)
			{
				rbContinueMeasure.IsVisible = false;
				// Hiding the continue-measure option goes together with preselecting held at last
				// value for this device type.
				this.FRPWizardViewModel.MVFRPPageViewModel.IsRBLastValueChecked = true;
				ThirdNote.IsVisible = false;
				txtRequirement.Text = _StringProvider.GetString("4200Preconditions");
				txtSecond.Text = _StringProvider.GetString("4200Preconditions1");
				txtthird.Text = _StringProvider.GetString("4200Preconditions2");
				// As-found and As-left both start from the same single float read. The other
				// branch reads differently named parameters.
				this.FRPWizardViewModel.MVFRPPageViewModel.AsfoundLPO = this.FRPWizardViewModel.MVFRPPageViewModel.AsLeftLPO = Context.Device.ReadValue<float>("DB_FRF_LPO_WATER_STIFF");
				this.FRPWizardViewModel.MVFRPPageViewModel.AsfoundRPO = this.FRPWizardViewModel.MVFRPPageViewModel.AsLeftRPO = Context.Device.ReadValue<float>("DB_FRF_RPO_WATER_STIFF");
			}
			else
			{
				txtRequirement.Text = _StringProvider.GetString("Preconditions");
				txtSecond.Text = _StringProvider.GetString("1600EPreconditions1");
				txtthird.Text = _StringProvider.GetString("1600EPreconditions2");
				ThirdNote.Text = _StringProvider.GetString("1600EPreconditions3");
				this.FRPWizardViewModel.MVFRPPageViewModel.AsfoundLPO = this.FRPWizardViewModel.MVFRPPageViewModel.AsLeftLPO = Context.Device.ReadValue<float>("SMVLPOMeterFactor");
				this.FRPWizardViewModel.MVFRPPageViewModel.AsfoundRPO = this.FRPWizardViewModel.MVFRPPageViewModel.AsLeftRPO = Context.Device.ReadValue<float>("SMVRPOMeterFactor");
			}			
			// The IsFRPSuccess feature switches the header, start button and calculation step
			// texts to the reset wording. The fluid requirement text also depends on the device
			// type.
			if (Context.Device.IsFeatureEnabled("IsFRPSuccess"))
			{
				txtRunFRPHeader.Text = _StringProvider.GetString("ResetFieldReferencePoint");
				txtRequirement2.Text = Context.Device.Identity.DeviceTypeCode == Device4200TypeCode ? _StringProvider.GetString("Reset4200SinglePhaseProcessFluid") : _StringProvider.GetString("Reset1600ESinglePhaseProcessFluid");
				btnStart.Text = _StringProvider.GetString("ResetFieldReferencePoint");
				txtFRPCalCulationHeader.Text = _StringProvider.GetString("ResetStep4FieldReferencePointCalculation");
			}
			else
			{
				txtRunFRPHeader.Text = _StringProvider.GetString("RunReferencePoint");
				txtRequirement2.Text = Context.Device.Identity.DeviceTypeCode == Device4200TypeCode ? _StringProvider.GetString("4200SinglePhaseProcessFluid") : _StringProvider.GetString("1600ESinglePhaseProcessFluid");
				btnStart.Text = _StringProvider.GetString("SetRunReferencePoint");
				txtFRPCalCulationHeader.Text = _StringProvider.GetString("Step4FieldReferencePointCalculation");
			}
			
			// The remaining labels are the same for both device types and both feature states.
			txtFRPDataHeader.Text = _StringProvider.GetString("FieldReferencePointData");
			
			this.txtAsfoundOutlet.Text = this.txtAsfoundInlet.Text = _StringProvider.GetString("AsFound");
			this.txtAsLeftOutlet.Text = this.txtAsLeftInlet.Text = _StringProvider.GetString("AsLeft");
			this.txtInlet.Text = _StringProvider.GetString("SMVLPOMeterFactor");
			this.txtOutlet.Text = _StringProvider.GetString("SMVRPOMeterFactor");
			txtFirst.Text = _StringProvider.GetString("SelectTransmitterOutputBehaviour");
			txtFRP.Text = _StringProvider.GetString("FieldReferencePointVerificationMessage");
			btnBack.Text = _StringProvider.GetString("Back");
			btnCancel.Text = _StringProvider.GetString("Close");
			this.rbContinueMeasure.Text = _StringProvider.GetString("MeterVerification_ContinueMeasure");
			this.rbLastValue.Text = _StringProvider.GetString("MeterVerification_HeldatLastValue");
			this.rbFault.Text = _StringProvider.GetString("MeterVerification_HeldatFault");
			
		}

		void OnBackClicked(object sender, EventArgs e)
		{
			FRPWizardViewModel.NavigateTopPrevious();
		}

		void OnCanceled(object sender, EventArgs e)
		{
			FRPWizardViewModel.OnCancel();
		}

		public void RemoveSubscription()
		{
			// The null-conditional skips unsubscribing when the wizard has no page view model set.
			FRPWizardViewModel.MVFRPPageViewModel?.UnSubscribe();
		}
	}
}
