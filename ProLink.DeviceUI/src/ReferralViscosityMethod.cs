namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of DEN_ReferredViscMethod: 2 the matrix method (AnalogOutputPropertyGridWriteHotItemsOperation compares
    /// the method with 2 to take the unit from MatrixDataUnit; ProLink.Density's DensityViscosityMethod.Matrix is 2).
    /// </summary>
    public enum ReferralViscosityMethod
    {
        Matrix = 2
    }
}
