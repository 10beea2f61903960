using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.Density
{
    /// <summary>
    /// Operation behind the start and stop buttons of a gas calibration run. Which action it takes
    /// depends on the operation definition's name.
    /// </summary>
    public class GascalibrationOperation : ProLink.DeviceUI.OperationBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration">data configuration settings for the target device</param>
        public GascalibrationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region ProLinkOperationBase

        /// <summary>
        /// Handles any actions that should take place when the operation is executed.
        /// This method is called after the operation has been executed in all the targeted widgets.
        /// </summary>
        /// <returns>TRUE indicates that a Read should be triggered after execution.
        /// FALSE prevents read execution</returns>
        public override Boolean Execute() 
        { 
            // Never changed, and the result is always true, so a read is always triggered after
            // execution.
            StatusCode status = StatusCode.Good;

            IProLinkStatusControl Accepted = _DeviceWidget.GetControl("AcceptedState") as IProLinkStatusControl;
            // Show the Gas1 start gas calibration table
            IProLinkControl FlowCalibrationGas1 = _DeviceWidget.GetControl("FlowCalibrationGasStatus");
            // Hide the Gas2, Gas3 start gas calibrationtable by default.
            IProLinkControl FlowCalibrationGas2 = _DeviceWidget.GetControl("FlowCalibrationGasStatus2");
            IProLinkControl FlowCalibrationGas3 = _DeviceWidget.GetControl("FlowCalibrationGasStatus3");

            // Hide the CalibrationStatus label .
            IProLinkControl CalibrationStatus1 = _DeviceWidget.GetControl("CalibrationStatus");

            //Initialze the StatusLabel to not visible.
            Accepted.SetStatus("Accepted");
            Accepted.Visible = false;
            // Gas 1's run table is shown and gases 2 and 3 are hidden, whichever button was
            // pressed.
            _DeviceWidget.ShowControl(FlowCalibrationGas1);
            _DeviceWidget.HideControl(FlowCalibrationGas2);
            _DeviceWidget.HideControl(FlowCalibrationGas3);

            //Write the the StartCalibrationOnCalGas with 1 when the user hits on Start. 
            if ( OperationDefinition.Name == "StartGascalibrationOperation1")
            {
                // This is GasCalibration List Control Start button.
                Device.Write("StartCalibrationOnCalGas", 1);
                _DeviceWidget.HideControl(CalibrationStatus1);

                #region Start thread execution state

                // Marks the start of a run. Each start should be matched by the stop call in the
                // other branch.
                ThreadExecutionState.ThreadExecutionStart();
                
                #endregion

            }
            else
            {
                // Any operation name other than the start name counts as a stop. It writes 0,
                // shows "not completed", and ends the run state.
                Device.Write("StartCalibrationOnCalGas", 0);
                _DeviceWidget.ShowControl(CalibrationStatus1);
                ((ProLinkStaticTextBlock)CalibrationStatus1).SetLabelText(Device.ResourceProvider.GetString("CalibrationNotCompleted"));
               
                #region Stop thread execution state

                ThreadExecutionState.ThreadExecutionStop();

                #endregion
            }
            
            return true; 
        }
    }

    #endregion
}
