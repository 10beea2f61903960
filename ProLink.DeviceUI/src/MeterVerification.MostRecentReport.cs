/*
 * Lists whether volume was unchanged or which values were edited with it.
 */
namespace ProLink.DeviceUI
{
    public enum VariableValueChangeIdentity
    {
        No_Changes_In_Volume = 0,
        Volume_And_Mass_Flow_Rate_Edited = 1,
        Volume_And_Density_Or_Only_Volume_Edited = 2
    }
}
