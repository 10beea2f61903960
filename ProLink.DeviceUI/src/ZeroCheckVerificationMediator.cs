/*
 * On setup, publishes the state that disables report viewing and resets the last run time to
 * default(DateTime). On close, if the widget's status says verification is running, it clears the
 * device's status flag and sets its stop-worker flag. It then resets the widget's status item and,
 * when the ZeroCheckVerification operation has a worker, asks that worker to cancel.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class ZeroCheckVerificationMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public ZeroCheckVerificationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration,widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _DeviceWidget.PublishState("DisableViewReportState");
            Device.ZeroVerificationSettings.ZVRLastRunTime = default(DateTime);           
        }
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();

            bool zcvActive = Convert.ToBoolean(_DeviceWidget.GetItem("ZeroCheckVerificationStatus").Value);
            

            if(zcvActive)
            {
                Device.ZeroVerificationSettings.ZeroVerificationStatus = false;
                Device.ZeroVerificationSettings.StopWorkerThread = true;             
            }

            _DeviceWidget.SetValue("ZeroCheckVerificationStatus",false);

            // The cancel request is made on every close whenever the operation and its worker
            // exist, regardless of the status item.
            IOperation operation = _DeviceWidget.GetOperation("ZeroCheckVerification");
            if (operation != null)
            {
                ZeroCheckVerificationOperation zcvOperation = operation as ZeroCheckVerificationOperation;
                if (zcvOperation != null && zcvOperation.Worker != null)
                {
                    zcvOperation.Worker.CancelAsync();
                }
            }
        }
    }
} // end namespace
