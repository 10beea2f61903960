using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ProLink.Controls
{
    /// <summary>
    /// A logged device with its identity, its logged variables and the samples gathered.
    /// </summary>
    public class LogDeviceModel
    {
        #region Private Members
        private Guid _Id;
        private string _DeviceName;
        private string _HartUniqueId;
        /// <summary>
        /// This is the key in LogDevieModelList; changing it after the device is added does not
        /// update the collection's key.
        /// </summary>
        private string _Tag;
        private int _DeviceTypeCode;
        private string _FirmwareRevision;
        /// <summary>
        /// Variables are keyed by Name, so duplicate names are rejected.
        /// </summary>
        private LogVariableModelList _LogVariables;
        /// <summary>
        /// A plain list, so samples may repeat and keep insertion order.
        /// </summary>
        private List<LogDataModel> _LogDatas;
        
        #endregion

        #region Constructor
        public LogDeviceModel()
        {
            _Id=Guid.NewGuid(); 
            _LogVariables = new LogVariableModelList();
            _LogDatas = new List<LogDataModel>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the DeviceId.
        /// </summary>
        public Guid Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        /// <summary>
        /// Gets or sets the Device Name.
        /// </summary>
        public string DeviceName
        {
            get { return _DeviceName; }
            set { _DeviceName = value; }
        }

        /// <summary>
        /// Gets or sets the Tag.
        /// </summary>
        public string Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }

        /// <summary>
        /// Gets or sets the HartUniqueId.
        /// </summary>
        public string HartUniqueId
        {
            get { return _HartUniqueId; }
            set { _HartUniqueId = value; }
        }

        /// <summary>
        /// Gets or sets the DeviceTypeCode.
        /// </summary>
        public int DeviceTypeCode
        {
            get { return _DeviceTypeCode; }
            set { _DeviceTypeCode = value; }
        }

        /// <summary>
        /// Gets or sets the FirmwareRevision.
        /// </summary>
        public string FirmwareRevision
        {
            get { return _FirmwareRevision; }
            set { _FirmwareRevision = value; }
        }

        /// <summary>
        /// Gets or sets the Log variables collection.
        /// </summary>
        public LogVariableModelList LogVariables
        {
            get
            {
                return _LogVariables;
            }
            set 
            {
                _LogVariables = value;
            }
        }

     

        /// <summary>
        /// Gets or sets the Log data collection.
        /// </summary>
        public List<LogDataModel> LogDatas
        {
            get
            {
                return _LogDatas;
            }
            set
            {
                _LogDatas = value;
            }
        }

       
        #endregion
    }
}
