namespace ProLink.DeviceUI
{
    using ProLink.DataEntityLibrary;

    /// <summary>
    /// Interface contains methods for MV Customer infomation page
    /// </summary>
    public interface IMVCustomerInfoPage
    {
        /// <summary>
        /// Set the sensor serial number.
        /// </summary>
        /// <param name="serialNumber">Sensor serial number.</param>
        void SetSensorSerialNumber(string serialNumber);

        /// <summary>
        /// Set the sensor model.
        /// </summary>
        /// <param name="model">Sensor model.</param>
        void SetSensorModel(string model);

        /// <summary>
        /// Hide sensor model controls.
        /// </summary>
        void HideSensorModelControls();

        /// <summary>
        /// Show the status.
        /// </summary>
        /// <param name="isSyncCompleted">When set to true syn of enty tbl data with completed</param>
        /// <param name="current">Number of data has been syced</param>
        /// <param name="total">Total no of items to be synced</param>
        void ShowStatus(bool isSyncCompleted, int current, int total);

        /// <summary>
        /// Get the test information.
        /// </summary>
        /// <returns>Returns test infomation</returns>
        MVTestInfo GetTestInfo();
    }
}
