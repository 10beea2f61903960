/*
 * Decides whether a device widget may close while a field-baseline meter-verification run is
 * active. When the run flag is set and the hosted widget is one of the baseline or reference-point
 * steps, the user must confirm the close. Declining returns false so the caller holds the close
 * back. Accepting clears the run flag before true is returned. With no widget, no active run, or
 * any other step, the widget closes without a prompt.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class CloseBaselineOperation : OperationBase, IOperation
    {
        #region Constructors

        /// <summary>
        ///     Constructors/>.
        /// </summary>
        /// <param name="DeviceDataConfiguration"></param>
        public CloseBaselineOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {

        }

        #endregion

        #region Public Methods

        public override bool Execute()
        {

           
            // Both conditions must hold. Otherwise the method goes straight to the final return
            // true.
            if (_DeviceWidget.Widget != null && Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun)
            {
                // Steps are matched by the text their ToString returns. A widget whose text
                // matches none of the three names falls through to the unprompted close.
                if (_DeviceWidget.Widget.ToString() == "Step4FieldBaselineWidget" || _DeviceWidget.Widget.ToString() == "Step5MeterVerificationTest")
                {
                    var result = ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("Baseline_Close_Msg"), Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo);

                    // Cancel is handled like No, even though only Yes/No buttons are requested.
                    if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                    {
                        return false;
                    }

                    // The flag is cleared only after the user confirms, so the next close attempt
                    // is no longer prompted.
                    Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
                    return true;
                }   
                
                if (_DeviceWidget.Widget.ToString() == "Step4FieldReferencePointWidget")
                {
                    var result = ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("ReferencePoint_Close_Msg"), Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo);

                    if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                    {
                        return false;
                    }

                    // Unlike the baseline branch, this one has no return of its own and reaches
                    // the shared return true below.
                    Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
                }
            }
            
            return true;
        }

        #endregion
    }
}
