/*
 * Fills the first wizard page with localized header, note, requirement, instruction and button
 * texts, and hides notes, bullets and buttons depending on the connected device. The constructor
 * stores the container and device, builds the XAML controls, resolves the resource provider and
 * then calls Applylabels once, so all text is fixed at construction and is not refreshed later.
 * Applylabels first checks whether the "IsFRPSuccess" feature is enabled, which selects the reset
 * texts and shows the disclaimer. It then branches on device type code and the FRP and legacy FRP
 * flags, and it finishes with headers and captions shared by every path.
 */
using Unity;
using ProLink.Core;
using ProLink.Core.UI;
using System.Windows;
using System.Windows.Controls;
using Client = ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for FRPFirstPage.xaml
    /// </summary>
    public partial class FRPFirstPage : UserControl
    {
        #region Private Fields

        /// <summary>
        /// Device whose identity, feature flags and read values decide which texts and elements
        /// Applylabels shows.
        /// </summary>
        private Client.ClientNDDADevice _Device;
        private IUnityContainer _container;
        /// <summary>
        /// Resolved from the container in the constructor; every string in Applylabels is read
        /// through it.
        /// </summary>
        private IResourceProvider ResourceProvider;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FRPFirstPage"/> class.
        /// </summary>
        /// <param name="unityContainer">The unity container.</param>
        /// <param name="device">The device.</param>
        public FRPFirstPage(IUnityContainer unityContainer, Client.ClientNDDADevice device, IDeviceContext context)
        {
            _container = unityContainer;
            _Device = device;
            // Must run before Applylabels, because the named elements that Applylabels sets are
            // created here.
            InitializeComponent();

            if (_container != null)
            {
                ResourceProvider = _container.Resolve<IResourceProvider>();
            }
            // Labels are applied once at construction, so later changes to the device flags do not
            // change what this page shows.
            Applylabels();
        }

        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// Hides all three notes and their bullets as one group, so no bullet is left visible
        /// beside a hidden note.
        /// </summary>
        private void NoteVisibility()
        {
            FirstBullet.Visibility = Visibility.Collapsed;
            SecondBullet.Visibility = Visibility.Collapsed;
            ThirdBullet.Visibility = Visibility.Collapsed;
            FirstNote.Visibility = Visibility.Collapsed;
            SecondNote.Visibility = Visibility.Collapsed;
            ThirdNote.Visibility = Visibility.Collapsed;
        }

        private void Applylabels()
        {
            Introduction.Header = ResourceProvider.GetString("Introduction");
            About.Header = ResourceProvider.GetString("About");
            // For type code 75, every note, bullet and the second requirement text is hidden up
            // front, so the later branches for this code only need to set txtAbout and
            // txtRequirement.
            if (_Device.Identity.DeviceTypeCode == 75)
            {
                FirstNote.Visibility = Visibility.Collapsed;
                SecondNote.Visibility = Visibility.Collapsed;
                ThirdNote.Visibility = Visibility.Collapsed;
                FirstBullet.Visibility = Visibility.Collapsed;
                SecondBullet.Visibility = Visibility.Collapsed;
                ThirdBullet.Visibility = Visibility.Collapsed;
                txtRequirement2.Visibility = Visibility.Collapsed;
            }
            //Reset FRP
            if (_Device.IsFeatureEnabled("IsFRPSuccess"))
            {
                // On the reset path the run-without-FRP button is hidden, and the disclaimer
                // section is made visible at the end of this branch.
                btnRunWithoutFRP.Visibility = Visibility.Collapsed;
                txtAbout.Text = ResourceProvider.GetString("1600EAboutResetSmartMeterVerificationFieldReferencePoint");

                // The version is only used when the type code is 75: a value of 181 selects the
                // update requirements text, and any other value selects the SMV FRP requirements
                // text.
                ushort TransmitterSoftwareVersion = _Device.ReadValue<ushort>("TransmitterSoftwareVersionNumber");
                if (_Device.Identity.DeviceTypeCode == 75)
                {
                    if (TransmitterSoftwareVersion == 181)
                    {
                        txtRequirement.Text = ResourceProvider.GetString("Reset4200RequirementsUpdate");
                    }
                    else
                    {
                        txtRequirement.Text = ResourceProvider.GetString("Reset4200RequirementsSMVFRP");
                    }
                }
                else
                {
                    // Devices with either FRP flag hide the notes and the first requirement and
                    // show only the exit procedure. Other devices get all three reset notes plus
                    // both requirement texts.
                    if (_Device.IsFRPDevice == true || _Device.IsFRPLegacyDevice == true)
                    {
                        if (_Device.Identity.DeviceTypeCode != 75)
                        {
                            NoteVisibility();
                            txtRequirement.Visibility = Visibility.Collapsed;
                            txtRequirement2.Text = ResourceProvider.GetString("1600EExitProcedure");
                        }
                    }
                    else
                    {
                        FirstNote.Text = ResourceProvider.GetString("Reset1600ECoreProcessorOrTransmitter");
                        SecondNote.Text = ResourceProvider.GetString("Reset1600ESensorSinglePhaseProcess");
                        ThirdNote.Text = ResourceProvider.GetString("Reset1600EFlowStoppedReferencePoint");
                        txtRequirement2.Text = ResourceProvider.GetString("Reset1600EExitProcedure");
                        txtRequirement.Text = ResourceProvider.GetString("Reset1600ERequirementsSmartMeterVerificationFieldReferencePoint");
                    }
                }
                // These instruction and disclaimer texts are set for every device type on the
                // reset path.
                txtInstructions.Text = ResourceProvider.GetString("Reset1600EInstructions");
                Disclaimer.Header = ResourceProvider.GetString("Disclaimer");
                txtDisclaimer.Text = ResourceProvider.GetString("DisclaimerInstructions");

                Disclaimer.Visibility = Visibility.Visible;
                
            }
            else
            {
                // On the non-reset path the disclaimer stays hidden, and the texts come from the
                // non-reset resource keys.
                Disclaimer.Visibility = Visibility.Collapsed;
                if (_Device.Identity.DeviceTypeCode == 75)
                {
                    txtAbout.Text = ResourceProvider.GetString("4200AboutSmartMeterVerificationFieldReferencePoint");
                    txtRequirement.Text = ResourceProvider.GetString("4200RequirementsSmartMeterVerificationFieldReferencePoint");
                }
                else
                {
                    if (_Device.IsFRPDevice == true || _Device.IsFRPLegacyDevice == true)
                    {
                        if(_Device.Identity.DeviceTypeCode != 75)
                        { 
                            NoteVisibility();
                            txtRequirement.Visibility = Visibility.Collapsed;
                            txtAbout.Text = ResourceProvider.GetString("1600EAboutSmartMeterVerificationFieldReferencePoint");
                            FirstNote.Text = ResourceProvider.GetString("1600ECoreProcessorOrTransmitter");
                            SecondNote.Text = ResourceProvider.GetString("1600ESensorSinglePhaseProcess");
                            ThirdNote.Text = ResourceProvider.GetString("1600EFlowStoppedReferencePoint");
                            txtRequirement2.Text = ResourceProvider.GetString("1600EExitProcedure");
                            txtRequirement.Text = ResourceProvider.GetString("1600ERequirementsSmartMeterVerificationFieldReferencePoint");
                            }
                    }
                    else
                    {
                        // Devices with neither FRP flag get the "Old" about and exit texts, and
                        // their run-without-FRP button is hidden.
                        txtAbout.Text = ResourceProvider.GetString("1600EAboutSmartMeterVerificationFieldReferencePointOld");
                        FirstNote.Text = ResourceProvider.GetString("1600ECoreProcessorOrTransmitter");
                        SecondNote.Text = ResourceProvider.GetString("1600ESensorSinglePhaseProcess");
                        ThirdNote.Text = ResourceProvider.GetString("1600EFlowStoppedReferencePoint");
                        txtRequirement2.Text = ResourceProvider.GetString("1600EExitProcedureOld");
                        txtRequirement.Text = ResourceProvider.GetString("1600ERequirementsSmartMeterVerificationFieldReferencePoint");
                        btnRunWithoutFRP.Visibility = Visibility.Collapsed;
                    }
                }
                
                // Example: SetFRPWinLaunch true with IsFRPDevice true gives the updated
                // instructions and hides the button. With SetFRPWinLaunch false the same device
                // gets the plain instructions and keeps the button. Type code 75 always takes the
                // updated branch.
                if ((_Device.SetFRPWinLaunch && (_Device.IsFRPDevice == true || _Device.IsFRPLegacyDevice == true)) || _Device.Identity.DeviceTypeCode == 75)
                {
                    txtInstructions.Text = ResourceProvider.GetString("1600EInstructionsUpdated");
                    btnRunWithoutFRP.Visibility = Visibility.Collapsed;
                }
                else
                {
                    txtInstructions.Text = ResourceProvider.GetString("1600EInstructions");
                }
                
            }

            // Set after both branches so every device path gets these headers and button captions.
            Requirements.Header = ResourceProvider.GetString("RequirementsLabel");
            Instructions.Header = ResourceProvider.GetString("InstructionsLabel");
            btnNext.Content = ResourceProvider.GetString("Next");
            btnRunWithoutFRP.Content = ResourceProvider.GetString("RunWithoutFRP");
            btnCancel.Content = ResourceProvider.GetString("Close");
        }

        #endregion Private Methods
    }
}
