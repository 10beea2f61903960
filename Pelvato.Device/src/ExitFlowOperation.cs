/*
 * Takes the transmitter out of flow simulation and returns it to normal flow measurement. Execute
 * uses the Exit and NormalFlowMeasurement items to decide whether to call ReturnToNormalMode.
 * ReturnToNormalMode then takes one of two paths, set by the HART_EnableWriteProtection item. With
 * protection off, it clears the simulation settings in a single batched write. With protection on,
 * it asks for confirmation and only reads ResetTransmitter to report the outcome. Every path
 * reports to the user through message boxes, and Execute returns true on all of them.
 */
using System;
using System.Windows;
using System.Text;
using System.Threading;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using ProLink.Controls;


namespace Pelvato.Device
{
    class ExitFlowOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// ExitFlowOperation class constructor
        /// </summary>
        public ExitFlowOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }
        #endregion

        #region Execute
         /// <summary>
         /// Execute the Exit Action and return the transmitter to normal flow measurement.
         /// </summary>
        public override bool Execute()
        {

            // This is read from the device, not the widget. Zero means simulation is off, so the
            // Exit prompt below is skipped.
            int SimulationEnable = Device.ReadValue<int>("SimulationEnable");


            if (((DataItemBase)_DeviceWidget.GetItem("Exit")).IsHot && SimulationEnable != 0)
            {

                // Only Yes leads to ReturnToNormalMode. Afterwards control falls through to the
                // NormalFlowMeasurement check, so ReturnToNormalMode runs again if that item also
                // equals 1.
                if (ProlinkMessageBox.Show(Device.ResourceProvider.GetString("ExitFlowMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Asterisk) == MessageBoxResults.Yes)
                {
                    ReturnToNormalMode();
                }
                else
                {
                    // Declining ends the operation at once and skips the NormalFlowMeasurement
                    // check. True is returned whichever answer is given.
                    return true;
                }
                           
            }

            DataItem disableId_01 = _DeviceWidget.GetItem("NormalFlowMeasurement");  
            // A missing item is skipped. The value is converted to Int16, and only exactly 1
            // triggers the return to normal mode, with no prompt.
            if (disableId_01 != null && Convert.ToInt16(disableId_01.Value) == 1)
            {
                ReturnToNormalMode();
            }
            return true;
        }        
        #endregion

        #region  ReturnToNormalMode
        public void ReturnToNormalMode()
        {
            DataItem enableWriteProtect = _DeviceWidget.GetItem("HART_EnableWriteProtection");
            
            // This is read again from the device rather than passed in from Execute, so a second
            // call sees the value as it stands after any earlier write.
            int SimulationEnable = Device.ReadValue<int>("SimulationEnable");

            // Zero means write protection is off and the simulation settings can be written
            // directly. Any other value takes the confirmation branch.
            if (Convert.ToInt16(enableWriteProtect.Value) == 0)
            {
                            
                // A value of 2 gets an extra notice first. The 700 ms pause comes after that box
                // is closed and before the write.
                if (SimulationEnable == 2)
                {
                    //show  information message to while reset transmitter simulation.
                    ProlinkMessageBox.Show(Device.ResourceProvider.GetString("ExternalFlowSimulationMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                    Thread.Sleep(700);
                }

                ItemValueCollection items = new ItemValueCollection();
                ItemResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfo = null;

                // All five items go in one Write call, so the success or failure message covers
                // the batch as a whole. The per-item results and diagnostics are not inspected.
                ItemValue simulationEnable = new ItemValue { Name = "SimulationEnable", Value = 0 };
                items.Add(simulationEnable);
                ItemValue simulationUnits = new ItemValue { Name = "simulation_units", Value = 0 };
                items.Add(simulationUnits);   
                
                ItemValue simulationFlowMin = new ItemValue { Name = "SimulationFlowmin", Value = 0.0 };
                items.Add(simulationFlowMin);
                ItemValue simulationFlowMax = new ItemValue { Name = "SimulationFlowmax", Value = 0.0 };
                items.Add(simulationFlowMax);
                ItemValue simulationRampTime = new ItemValue { Name = "SimulationRampTime", Value = 0.0 };
                items.Add(simulationRampTime);

                if (StatusCode.IsGood(Device.Write(new OperationContext(), items, out results, out diagnosticInfo)))
                {
                    ProlinkMessageBox.Show(Device.ResourceProvider.GetString("LoopReturntoAuto"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                }
                else
                {
                    ProlinkMessageBox.Show(Device.ResourceProvider.GetString("LoopNotReturntoAuto"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Warning);
                }


            }
            else //case of Write protection enable
            {
                // With protection on, nothing is written here. On Yes the code only reads
                // ResetTransmitter and reports from its value; No leaves the method without any
                // message.
                if (ProlinkMessageBox.Show(Device.ResourceProvider.GetString("WriteProtectExitFlowMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
                {
                    if (SimulationEnable == 2)
                    {
                        //show  information message to while reset transmitter simulation.
                        ProlinkMessageBox.Show(Device.ResourceProvider.GetString("ExternalFlowSimulationMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);

                    }

                    object resetTransmitter=null;

                    Device.Read("ResetTransmitter", out resetTransmitter);

                    // A null read, or any value other than 0, is reported as rejected, with the
                    // device's write-protection error text and the current time appended.
                    if (resetTransmitter != null && Convert.ToInt16(resetTransmitter) == 0)
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ResetTransmitterSuccessfullmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }


                }
            }
        }
        #endregion
    }
}
