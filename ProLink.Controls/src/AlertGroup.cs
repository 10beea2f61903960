using System.ComponentModel;
using System.Collections.ObjectModel;
using System;

namespace ProLink.Controls
{
    /// <summary>
    /// Hold a Collection of Alert and FieldVerificationResult.
    /// </summary>
    public class AlertGroup : INotifyPropertyChanged, IDisposable
    {
        #region Fields
        private bool _acknowledgedAll;
        private bool _enableAcknowledgedAll;
        #endregion

        #region Properties

        /// <summary>
        /// The group name. Example "AlertFailedWidget" 
        /// </summary>
        public string GroupName { get; set; }


        /// <summary>
        /// Flag to check the acknowledge box checked.
        /// </summary>
        public bool AcknowledgedAll
        {
            get { return _acknowledgedAll; }
            set
            {
                _acknowledgedAll = value;
            }

        }

        /// <summary>
        /// Flag to enable or disable the check acknowledge checkbox.
        /// If there is no alerts it becomes disabled.
        /// </summary>
        public bool EnableAcknowledgedAll
        {
            get { return _enableAcknowledgedAll; }
            set
            {
                _enableAcknowledgedAll = value;
            }

        }

        /// <summary>
        /// Display Text
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// The image source.
        /// </summary>
        public string ImageSource { get; set; }

        /// <summary>
        /// All alerts for the given group is kept here.
        /// </summary>
        public AlertCollection Alerts { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertGroup" /> class.
        /// </summary>
        public AlertGroup()
        {

            Alerts = new AlertCollection();
        }
        #endregion constructor

        #region Events

        /// <summary>
        /// Property changed event; no notifications are raised.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Empty accessors discard subscribers, so bindings to GroupName, DisplayText or the
            // flags never see later changes.
            add
            {
            }
            remove
            {
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Releases the alerts held by the group.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared, so SuppressFinalize has no effect here.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases the alerts and clears the texts of the group.
        /// </summary>
        /// <param name="disposable">
        /// Indicates whether the group is being disposed.
        /// </param>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Alerts != null)
                {
                    Alerts.Dispose();
                    // Alerts is set to null, so any use of a disposed group's Alerts throws
                    // NullReferenceException.
                    Alerts = null;
                }
                ImageSource = null;
                DisplayText = null;
                GroupName = null;
            }
        }
        #endregion
    }
}
