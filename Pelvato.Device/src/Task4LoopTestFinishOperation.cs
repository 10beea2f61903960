using ProLink.DeviceUI;
using ProLink.Core.Client;
using ProLink.MessageBox;
using ProLink.Core;
using ProLink.Controls;

namespace Pelvato.Device
{
    /// <summary>
    /// Finishes the loop-test step of the commissioning wizard by marking it completed and closing
    /// its widget.
    /// </summary>
    public class Task4LoopTestFinishOperation : OperationBase
    {
        
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="DeviceDataConfiguration">DeviceDataConfiguration</param>
        public Task4LoopTestFinishOperation(IDeviceWidget DeviceDataConfiguration):base(DeviceDataConfiguration)
        {     
               
        }
       
        /// <summary>
        /// Reset the Perform Loop Test Status
        /// </summary>
        /// <returns>
        /// true or false
        ///</returns> 
        public override bool Execute()
        {
            //By design the user should enter the status and hit run to go to next page. 
            //Hence we are forcing the user to be set
            //Execute for finish will set the status
             setStatus("Completed");
            // The wizard settings record the step as done, separately from the status item on the
            // task selection page.
            Device.Settings.GetCommissioningWizardSettings("TaskStatus").Task4Status= "Completed";
            IDeviceWidget Node0Dev = Device.Context.GetWidget("Task4PerformloopTest");
            if (Node0Dev != null)
            {
                if (Node0Dev.Widget is ProLink.Controls.WizardWidget)
                {
                    (Node0Dev.Widget as ProLink.Controls.WizardWidget).OnRequestCloseDeviceWidget();
                }
                // Returns false when the loop-test widget was found, whether or not it was a
                // wizard that could be closed, and true when no such widget is open.
                return false;
            }
            return true;
        }


         /// <summary>
         /// SetStatus
         /// </summary>
         /// <param name="status">status</param>
        private void setStatus(string status)
        {
            // Both the user value and the value are set so the list item shows the new status.
            DataItem Task4StatusdlistItem = Device.Context.GetWidget("CommissioningWizardTaskSelection").GetItem("Task4PerformloopTestStatus");
            if (Task4StatusdlistItem != null)
            {
                Task4StatusdlistItem.SetUserValue(status);
                Task4StatusdlistItem.Value = (status);
            }

        }


    }
}
