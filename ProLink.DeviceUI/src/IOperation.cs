using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Common state for operations: the device, resources and widget, which is injected through the
    /// constructor.
    /// </summary>
    public class OperationBase : IOperation, IDisposable
    {
        /// <summary>
        /// This will contain the Client Device
        /// </summary>
        public ClientNDDADevice Device { get; set; }

        /// <summary>
        /// Just a ResourceProvider to retrieve Localization Strings
        /// </summary>
        public IResourceProvider ResourceProvider { get; set; }

        /// <summary>
        /// Method to Retrieev the Resource String
        /// </summary>
        /// <param name="ID">Localization ID for resource string</param>
        /// <returns>Localized Resource String</returns>
        public string GetString(string ID)
        {
            // Throws if ResourceProvider has not been assigned.
            return ResourceProvider.GetString(ID);
        }

        public string Name { get; set; }

        /// <summary>
        /// OperationDefinition class
        /// </summary>
        public OperationDefinition OperationDefinition { get; set; }

        /// <summary>
        /// DeviceWidget object
        /// </summary>
        protected IDeviceWidget _DeviceWidget { get; set; }

        /// <summary>
        /// OperationBase inherited costructor
        /// </summary>
        /// <param name="deviceDataConfiguration">deviceDataConfiguration object of type DataUIConfiguration</param>
        public OperationBase(IDeviceWidget deviceDataConfiguration)
        {
            _DeviceWidget = deviceDataConfiguration;
        }
        /// <summary>
        /// Method to popup confirmation warning prompt if needed before the write operation.
        /// </summary>
        /// <returns>Returns true if OK button is used in prompt else returns false</returns>
        public virtual bool DeathByStupidity()
        {
            bool isDeathByStupidity = false;
            if (ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("PropertyGridMessageBox"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, System.Windows.MessageBoxImage.Exclamation) == MessageBoxResults.OK)
            {
                isDeathByStupidity = true;
            }
            return isDeathByStupidity;
        }
        /// <summary>
        /// Runs the operation when the widget's definition calls it through IOperation; each
        /// operation overrides it with its own work.
        /// </summary>
        public virtual bool Execute()
        {
            return true;
        }
        /// <summary>
        /// Dispose OperationBase object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// IDisposable pattern
        /// </summary>
        /// <param name="isDisposable"></param>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Disposing clears references and disposes OperationDefinition. Device and
                // _DeviceWidget are released but not disposed.
                Device = null;
                ResourceProvider = null;
                Name = null;
                if (null != OperationDefinition)
                {
                    OperationDefinition.Dispose();
                    OperationDefinition = null;
                }
                _DeviceWidget = null;
            }
        }
    }
    /// <summary>
    /// This class will contain stuffs that are common for a background task type operation
    /// </summary>
    public class BackgroundOperationBase : OperationBase
    {
        protected System.ComponentModel.BackgroundWorker _Worker;
        public BackgroundOperationBase(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
        /// <summary>
        /// Starts the worker and returns true right away. The outcome comes through the overridable
        /// handlers.
        /// </summary>
        public override bool Execute()
        {
            _Worker = new System.ComponentModel.BackgroundWorker();
            _Worker.WorkerReportsProgress = true;
            _Worker.WorkerSupportsCancellation = true;
            _Worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(_Worker_ProgressChanged);
            _Worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(_Worker_RunWorkerCompleted);
            _Worker.DoWork += new System.ComponentModel.DoWorkEventHandler(_Worker_DoWork);
            _Worker.RunWorkerAsync();
            return true;
        }
        protected virtual void _Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
        }
        protected virtual void _Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
        }
        protected virtual void _Worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
        }
        #region IDisposable Members
        /// <summary>
        /// Handlers are detached and cancellation is requested before the worker is disposed.
        /// CancelAsync only sets a flag, so DoWork may still be running.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (_Worker != null)
                {
                    _Worker.DoWork -= new System.ComponentModel.DoWorkEventHandler(_Worker_DoWork);
                    _Worker.ProgressChanged -= new System.ComponentModel.ProgressChangedEventHandler(_Worker_ProgressChanged);
                    _Worker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(_Worker_RunWorkerCompleted);
                    _Worker.CancelAsync();
                    _Worker.Dispose();
                    _Worker = null;
                }
            }
            base.Dispose(isDisposable);
        }
        #endregion

    }
}
