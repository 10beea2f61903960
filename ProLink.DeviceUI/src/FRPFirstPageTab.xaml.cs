/*
 * Fills the first tab of the FRP wizard with localized text chosen from the device's state and
 * passes its three buttons on to the shared wizard view model. The base constructor copies Device,
 * Context and Container from the view model. InitializeComponent then builds the named controls,
 * and ApplayLables picks resource keys from three tests: whether the IsFRPSuccess feature is
 * enabled, whether the device type code is 75, and whether IsFRPDevice is set. The button handlers
 * only set flags and call Close, NavigateToNext or OnCancel on the view model.
 */
using System;
using Xamarin.Forms.Xaml;

namespace ProLink.DeviceUI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FRPFirstPageTab : FRPBasePage
    {
        public FRPFirstPageTab(FRPWizardViewModel fRPWizardViewModel) : base(fRPWizardViewModel)
        {
            InitializeComponent();
            // This must run after InitializeComponent, because the labels and buttons it writes to
            // are created there and are null before it.
            ApplayLables();
        }
        /// <summary>
        /// Hides all three notes. It is called only in the IsFRPDevice branches, so in the other
        /// branches the notes keep their XAML visibility.
        /// </summary>
        private void NoteVisibility()
        {
            FirstNote.IsVisible = false;
            SecondNote.IsVisible = false;
            ThirdNote.IsVisible = false;
        }
        private void ApplayLables()
        {
            // With IsFRPSuccess enabled the reset texts are shown, the disclaimer group is made
            // visible and the run-without-FRP button is always hidden.
            if (Device.IsFeatureEnabled("IsFRPSuccess"))
            {
                btnRunWithoutFRP.IsVisible = false;
                txtAbout.Text = Device.Context.ResourceProvider.GetString("1600EAboutResetSmartMeterVerificationFieldReferencePoint");

                if (Device.Identity.DeviceTypeCode == 75)
                {
                    txtRequirement.Text = Device.Context.ResourceProvider.GetString("Reset4200RequirementsSMVFRP");
                }
                else if (Device.IsFRPDevice && Device.Identity.DeviceTypeCode != 75)
                {
                    NoteVisibility();
                    txtRequirement.IsVisible = false;
                    txtRequirement2.Text = Device.Context.ResourceProvider.GetString("1600EExitProcedure");
                }
                else
                {
                    FirstNote.Text = Device.Context.ResourceProvider.GetString("Reset1600ECoreProcessorOrTransmitter");
                    SecondNote.Text = Device.Context.ResourceProvider.GetString("Reset1600ESensorSinglePhaseProcess");
                    ThirdNote.Text = Device.Context.ResourceProvider.GetString("Reset1600EFlowStoppedReferencePoint");
                    txtRequirement2.Text = Device.Context.ResourceProvider.GetString("Reset1600EExitProcedure");
                    txtRequirement.Text = Device.Context.ResourceProvider.GetString("Reset1600ERequirementsSmartMeterVerificationFieldReferencePoint");
                }
                txtInstructions.Text = Device.Context.ResourceProvider.GetString("Reset1600EInstructions");
                txtDisclaimerHeader.Text = Device.Context.ResourceProvider.GetString("Disclaimer");
                txtDisclaimer.Text = Device.Context.ResourceProvider.GetString("DisclaimerInstructions");
                txtDisclaimerGrp.IsVisible = true;
            }
            else
            {
                txtDisclaimerGrp.IsVisible = false;
                if (Device.Identity.DeviceTypeCode == 75)
                {
                    txtAbout.Text = Device.Context.ResourceProvider.GetString("4200AboutSmartMeterVerificationFieldReferencePoint");
                    txtRequirement.Text = Device.Context.ResourceProvider.GetString("4200RequirementsSmartMeterVerificationFieldReferencePoint");
                }
                else if (Device.IsFRPDevice && Device.Identity.DeviceTypeCode != 75)
                {
                    txtRequirement.IsVisible = false;
                    NoteVisibility();
                    txtAbout.Text = Device.Context.ResourceProvider.GetString("1600EAboutSmartMeterVerificationFieldReferencePoint");
                    FirstNote.Text = Device.Context.ResourceProvider.GetString("1600ECoreProcessorOrTransmitter");
                    SecondNote.Text = Device.Context.ResourceProvider.GetString("1600ESensorSinglePhaseProcess");
                    ThirdNote.Text = Device.Context.ResourceProvider.GetString("1600EFlowStoppedReferencePoint");
                    txtRequirement2.Text = Device.Context.ResourceProvider.GetString("1600EExitProcedure");
                    txtRequirement.Text = Device.Context.ResourceProvider.GetString("1600ERequirementsSmartMeterVerificationFieldReferencePoint");
                }
                else
                {
                    txtAbout.Text = Device.Context.ResourceProvider.GetString("1600EAboutSmartMeterVerificationFieldReferencePointOld");
                    FirstNote.Text = Device.Context.ResourceProvider.GetString("1600ECoreProcessorOrTransmitter");
                    SecondNote.Text = Device.Context.ResourceProvider.GetString("1600ESensorSinglePhaseProcess");
                    ThirdNote.Text = Device.Context.ResourceProvider.GetString("1600EFlowStoppedReferencePoint");
                    txtRequirement2.Text = Device.Context.ResourceProvider.GetString("1600EExitProcedureOld");
                    txtRequirement.Text = Device.Context.ResourceProvider.GetString("1600ERequirementsSmartMeterVerificationFieldReferencePoint");
                    btnRunWithoutFRP.IsVisible = false;
                }
                // This check runs after the type branch, so it can hide the button and replace the
                // instruction text in either of the first two cases.
                if (Device.SetFRPWinLaunch == true && Device.IsFRPDevice == true)
                {
                    txtInstructions.Text = Device.Context.ResourceProvider.GetString("1600EInstructionsUpdated");
                    btnRunWithoutFRP.IsVisible = false;
                }
                else
                {
                    txtInstructions.Text = Device.Context.ResourceProvider.GetString("1600EInstructions");
                }
            }
            // These headers and button captions are set the same way in every case, after the
            // branch-specific text.
            txtInterdocution.Text = Device.Context.ResourceProvider.GetString("IntroducationTxt");
            txtAboutHeader.Text = Device.Context.ResourceProvider.GetString("About");
            txtRequirementHeader.Text = Device.Context.ResourceProvider.GetString("RequirementsLabel");
            txtInstructionsHeader.Text = Device.Context.ResourceProvider.GetString("InstructionsLabel");
            btnNext.Text = Device.Context.ResourceProvider.GetString("Next");
            btnRunWithoutFRP.Text = Device.Context.ResourceProvider.GetString("RunWithoutFRP");
            btnCancel.Text = Device.Context.ResourceProvider.GetString("Close");
        }
        public void OnRunWithoutFRPClicked(object sender, EventArgs e)
        {
            // Both flags are set before Close, so they are already in place when the wizard
            // closes. The second flag is written to the device reached through Context, not
            // through the Device property.
            FRPWizardViewModel.WithoutFRPbtnCLick = true;
            Context.Device.WithoutSMVButtonClick = true;
            FRPWizardViewModel.Close();
        }
        void OnNextClicked(object sender, EventArgs e)
        {
            FRPWizardViewModel.NavigateToNext();
        }

        void OnCancelClicked(object sender, EventArgs e)
        {
            FRPWizardViewModel.OnCancel();
        }
    }
}
