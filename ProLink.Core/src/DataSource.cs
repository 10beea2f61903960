using System;
using System.Linq;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using NLog;

namespace ProLink.Core {
    /// <summary>
    /// Holds the connection settings, identity and loaded NDDA configuration for one device.
    /// Dispose releases the configuration, definition and connection properties it holds.
    /// </summary>
    public class DataSource : IDisposable {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// NDDA device configuration.
        /// </summary>
        public IConfiguration DeviceConfiguration { get; protected set; }

        private bool disconnectValue = false;
        
        /// <summary>
        /// Gets/Sets manual deisconnect falg calue.
        /// </summary>
        public bool isManualDisconnect
        {
            get { return this.disconnectValue; }
            set { this.disconnectValue = value; }
        }

        public bool isDynamicChange { get; set; }

        public NamedProperties ConnectionProperties { get; set; }

        /// <summary>
        /// This property provides the ability to retrieve the device ID.
        /// </summary>
        public string DeviceID {
            // Goes through Identity without a null check, so reading or writing DeviceID throws
            // while Identity is null.
            get { return this.Identity.DeviceID; }
            set { this.Identity.DeviceID = value; }
        }

        public DeviceIdentity Identity { get; set; }
		/// <summary>
		/// Separate from DeviceDefinition below; LoadNDDAConfiguration sets only DeviceDefinition.
		/// </summary>
		public DeviceDefinition Definition { get; set; }
        /// <summary>
        /// Provides the DeviceDefinition for a given device.
        /// </summary>
        public DeviceDefinition DeviceDefinition { get; set; }

        /// <summary>
        /// Provides the DataSourceDefinition for a given datasource.
        /// </summary>
        public DataSourceDefinition DataSourceDefinition { get; set; }

        public DataSource() {

        }
        public DataSource(NamedProperties connectionProperties) {
            this.ConnectionProperties = connectionProperties;
        }
        /// <summary>
        /// Extracts the device configuration path from the definition, and loads the contents into
        /// the device configuration component.
        /// </summary>
        protected void LoadNDDAConfiguration() {
            // Without an Identity nothing is looked up, and DeviceConfiguration keeps whatever it
            // held before.
            if (this.Identity != null) {
                //NOTE: This gets the Device Definition from the maintained DeviceRegistry,
                //which is the single definative definition set
                this.DeviceDefinition = DeviceRegistry.Configuration.GetDeviceDefinition(this.Identity);


                // A new configuration is assigned even when the registry has no definition.
                // DeviceConfiguration is then non-null but nothing is loaded into it.
                this.DeviceConfiguration = new NDDADeviceConfiguration();
                if (this.DeviceDefinition != null)
                {
                    this.DeviceConfiguration.Load(this.DeviceDefinition.SeverDeviceDefinition.ConfigurationPath);
                }
			} else {
				log.Error("DataSource.cs :: DataSource : LoadNDDAConfiguration - Identity is Null");
			}
        }//LoadNDDAConfiguration

        /// <summary>
        /// Null when DeviceConfiguration is null or is some other IConfiguration.
        /// </summary>
        protected NDDADeviceConfiguration NDDAConfiguration {
            get { return this.DeviceConfiguration as NDDADeviceConfiguration; }
        }//NDDAConfiguration


        /// <summary>
        /// Protected, so derived sources can set the status directly and bypass the virtual setter.
        /// </summary>
        protected int _CommunicationStatus;

        public virtual int GetCommunicationStatus() {
            return this._CommunicationStatus;
        }

        public virtual void SetCommunicationStatus(int status) {
            this._CommunicationStatus = status;
        }


        /// <summary>
        /// Does nothing in the base class.
        /// </summary>
        public virtual void Initialize(DeviceDefinition definition) 
        {
        }



        public virtual void SetConnectionParameters(NamedProperties properties) {
            this.ConnectionProperties = properties;
        }


        #region IDisposable Members

        /// <summary>
        /// Public method to facilitate Disposing of this object
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }//Dispose

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// 
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {

                //Be sure to clean up all of the NDDA configuration extension objects first
                if (this.NDDAConfiguration != null) {
                    this.NDDAConfiguration.Children.Dispose();
                    this.NDDAConfiguration.Dispose();
                }

                //Clean up device configuration
                if (this.DeviceConfiguration != null) {
                    this.DeviceConfiguration.Dispose();
                    // Cleared after disposal so a second Dispose call skips it.
                    this.DeviceConfiguration = null;
                }

                //Clean up DataSourceDefinition
                if (this.DataSourceDefinition != null) {
                    this.DataSourceDefinition.Dispose();
                    this.DataSourceDefinition = null;
                }

                //Clean up ConnectionProperties
                if (this.ConnectionProperties != null) {
                    this.ConnectionProperties.Dispose();
                    this.ConnectionProperties = null;
                }

            }
        }//Dispose

        #endregion
    }//class

}
